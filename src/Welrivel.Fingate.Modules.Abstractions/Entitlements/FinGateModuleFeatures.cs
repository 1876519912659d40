/*
 * Declares each module's on/off feature in an ABP feature group. The feature is named after the
 * module and starts off. It carries the module name and, when given, the contracts version as
 * properties that Core can read.
 */
using Volo.Abp.Features;
using Volo.Abp.Localization;
using Volo.Abp.Validation.StringValues;
using Welrivel.Fingate.Modules;

namespace Welrivel.Fingate.Core.Entitlements;

/// <summary>Core-owned feature vocabulary. The value is module name; version belongs only to metadata.</summary>
public static class FinGateModuleFeatures
{
    public const string ModuleProperty = "FinGate.Module";
    public const string ModuleVersionProperty = "FinGate.ModuleVersion";
    public static FeatureDefinition AddModuleFeature(this FeatureGroupDefinition group, string module,
        ILocalizableString? displayName = null, Version? version = null)
    {
        // The default "false" keeps a newly added module off until the feature is turned on.
        var feature = group.AddFeature(Enabled(module), "false", displayName,
                isVisibleToClients: true, valueType: new ToggleStringValueType())
            .WithProperty(ModuleProperty, module);
        if (version is not null) feature.WithProperty(ModuleVersionProperty, version.ToString());
        return feature;
    }

    public static FeatureDefinition AddModuleFeature(this FeatureGroupDefinition group, FinGateModuleDescriptor module,
        ILocalizableString? displayName = null) =>
        group.AddModuleFeature(module.Name, displayName, module.ContractsVersion);
    /// <summary>
    /// Enabled("Orders") gives "Orders.Enabled". The name holds no version, so a version bump keeps
    /// the same feature.
    /// </summary>
    public static string Enabled(string module) => $"{module}.Enabled";
}
