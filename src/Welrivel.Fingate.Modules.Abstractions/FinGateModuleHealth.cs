/*
 * Two route strings for the liveness and readiness probes. As constants, they are embedded into
 * the code that references them.
 */
namespace Welrivel.Fingate.Modules;

/// <summary>Unauthenticated health contract. Liveness must never open downstream connections.</summary>
public static class FinGateModuleHealth
{
    public const string LivePath = "/health/live";
    public const string ReadyPath = "/health/ready";
}
