/*
 * Holds one policy name as a constant, which is embedded wherever it is referenced.
 */
namespace Welrivel.Fingate.Modules;

/// <summary>Named Fingate authorization policies mapped to module service principals.</summary>
public static class FinGateModulePolicies
{
    public const string System = "FinGate.System";
}
