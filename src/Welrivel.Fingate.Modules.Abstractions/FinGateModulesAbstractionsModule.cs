using Volo.Abp.Authorization;
using Volo.Abp.Application;
using Volo.Abp.EventBus.Abstractions;
using Volo.Abp.Features;
using Volo.Abp.Modularity;

namespace Welrivel.Fingate.Modules;

/// <summary>
/// Minimal public dependency surface for independently deployed /sdk/v1 module adapters.
/// </summary>
[DependsOn(
    typeof(AbpAuthorizationAbstractionsModule),
    typeof(AbpDddApplicationContractsModule),
    typeof(AbpEventBusAbstractionsModule),
    typeof(AbpFeaturesModule))]
public class FinGateModulesAbstractionsModule : AbpModule;
