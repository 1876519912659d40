// Stands in for the ABP Framework (Volo.Abp.*), which the package registry here does not serve.
namespace Volo.Abp.Modularity
{
    public abstract class AbpModule;

    [AttributeUsage(AttributeTargets.Class)]
    public class DependsOnAttribute(params Type[] dependedTypes) : Attribute
    {
        public Type[] DependedTypes { get; } = dependedTypes;
    }
}

namespace Volo.Abp.Authorization
{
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
