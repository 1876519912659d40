/*
 * These are compile-time constants, so referencing assemblies embed the values and pick up a
 * change only after they are rebuilt.
 */
namespace Welrivel.Fingate.Modules;

/// <summary>Shared Fingate exchange and external contract client name.</summary>
public static class FinGateEventBus
{
    public const string ExchangeName = "FinGate";
    public const string CoreClientName = "Core";
}
