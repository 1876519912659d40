// Stands in for the ABP Framework packages (Volo.Abp.*) that the package registry here does not serve: all but Volo.Abp.Core.
namespace Volo.Abp.Application.Services
{
    public interface IApplicationService;
}

namespace Volo.Abp.EventBus
{
    [AttributeUsage(AttributeTargets.Class)]
    public class EventNameAttribute(string name) : Attribute
    {
        public string Name { get; } = name;
    }
}

namespace Volo.Abp.Security.Claims
{
    /// <summary>
    /// Constants here, while ABP's are settable static properties that default to these values.
    /// </summary>
    public static class AbpClaimTypes
    {
        public const string TenantId = "tenantid";
        public const string ClientId = "client_id";
    }
}

namespace Volo.Abp.Localization
{
    public interface ILocalizableString;
}

namespace Volo.Abp.Validation.StringValues
{
    /// A value that is "true" or "false".
    public class ToggleStringValueType;
}
