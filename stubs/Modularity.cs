// Stands in for the ABP Framework packages (Volo.Abp.*) that the package registry here does not serve: all but Volo.Abp.Core.
namespace Volo.Abp.Authorization
{
    /// <summary>
    /// Empty, unlike ABP's modules, which declare dependencies.
    /// </summary>
    public class AbpAuthorizationAbstractionsModule : Modularity.AbpModule;
}

namespace Volo.Abp.Application
{
    public class AbpDddApplicationContractsModule : Modularity.AbpModule;
}

namespace Volo.Abp.EventBus.Abstractions
{
    public class AbpEventBusAbstractionsModule : Modularity.AbpModule;
}

namespace Volo.Abp.Features
{
    public class AbpFeaturesModule : Modularity.AbpModule;
}
