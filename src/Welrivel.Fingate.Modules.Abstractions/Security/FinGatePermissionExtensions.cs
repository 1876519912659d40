/*
 * Adds one extension that sets the boolean property External to true on a permission definition
 * and returns the result of WithProperty, so it can sit in a definition chain.
 */
using Volo.Abp.Authorization.Permissions;

namespace Welrivel.Fingate.Core.Authorization;

/// <summary>Marks a permission definition for sync to Core's external protocol catalogue.</summary>
public static class FinGatePermissionExtensions
{
    public const string ExternalProperty = "External";
    public static PermissionDefinition AsExternal(this PermissionDefinition permission)
        => permission.WithProperty(ExternalProperty, true);
}
