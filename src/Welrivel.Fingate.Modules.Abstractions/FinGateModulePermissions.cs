/*
 * Makes every permission in a group, children included, depend on a module's enablement feature.
 * It adds that requirement only where RequiresFeature finds no existing simple feature checker
 * that already enforces it.
 */
using System;
using System.Linq;
using Welrivel.Fingate.Core.Entitlements;
using Volo.Abp.Authorization.Permissions;
using Volo.Abp.Features;

namespace Welrivel.Fingate.Modules;

public static class FinGateModulePermissions
{
    public static PermissionGroupDefinition RequireModuleFeature(
        this PermissionGroupDefinition group,
        FinGateModuleDescriptor module)
    {
        foreach (var permission in group.GetPermissionsWithChildren())
        {
            if (!RequiresFeature(permission, module.EnablementFeature))
            {
                permission.RequireFeatures(module.EnablementFeature);
            }
        }

        return group;
    }

    public static bool RequiresFeature(PermissionDefinition permission, string feature) =>
        permission.StateCheckers.OfType<RequireFeaturesSimpleStateChecker<PermissionDefinition>>().Any(c =>
            c.FeatureNames.Contains(feature, StringComparer.Ordinal) &&
            (c.RequiresAll || c.FeatureNames.Length == 1));
}
