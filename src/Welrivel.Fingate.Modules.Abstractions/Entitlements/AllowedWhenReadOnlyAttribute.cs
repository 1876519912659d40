namespace Welrivel.Fingate.Core.Entitlements;

/// <summary>Method-level deliberate write exception during a grace period. Default is deny.</summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public sealed class AllowedWhenReadOnlyAttribute : Attribute;
