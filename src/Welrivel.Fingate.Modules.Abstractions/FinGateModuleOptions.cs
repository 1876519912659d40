/*
 * Collects module descriptors keyed by Name, ignoring case. Add returns the same options so calls
 * chain, and Find returns null for an unknown name.
 */
namespace Welrivel.Fingate.Modules;

public sealed class FinGateModuleOptions
{
    private readonly Dictionary<string, FinGateModuleDescriptor> modules = new(StringComparer.OrdinalIgnoreCase);
    public IReadOnlyCollection<FinGateModuleDescriptor> Modules => modules.Values;

    public FinGateModuleOptions Add(FinGateModuleDescriptor module)
    {
        // TryAdd compares names ignoring case, so adding "Billing" after "billing" throws rather
        // than replacing the first descriptor.
        if (!modules.TryAdd(module.Name, module))
            throw new InvalidOperationException($"Module {module.Name} is declared twice.");
        return this;
    }

    public FinGateModuleDescriptor? Find(string name) => modules.GetValueOrDefault(name);
}
