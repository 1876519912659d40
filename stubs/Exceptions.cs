// Stands in for the ABP Framework packages (Volo.Abp.*) that the package registry here does not serve: all but Volo.Abp.Core.
namespace Volo.Abp.Authorization
{
    /// <summary>
    /// No message or error code, unlike ABP's exception.
    /// </summary>
    public class AbpAuthorizationException : Exception;
}
