using System;
using Welrivel.Fingate.Core.Entitlements;

namespace Welrivel.Fingate.Modules;

/// <summary>The registry every running host records itself in, and what it finds there.</summary>
public static class FinGateInstances
{
    /// <summary>One key per instance, under a shared prefix to scan.</summary>
    public const string KeyPrefix = "FinGate:instances:";

    public const string CoreService = "core";

    /// <summary>The name a module's instances register their routes under.</summary>
    public static string ServiceOf(FinGateModuleDescriptor module) => module.Name.ToLowerInvariant();

    public static readonly TimeSpan HeartbeatInterval = TimeSpan.FromSeconds(10);

    public static readonly TimeSpan Expiry = TimeSpan.FromSeconds(30);
}
