/*
 * Describes a product module by a validated PascalCase name. Its route prefix, base permission and
 * enablement feature are all derived from that name. The With methods set optional capabilities on
 * the same instance and return it, so calls chain. Both tenant data services must be given as
 * interface types. Metered endpoints are stored as an upper-cased method plus template segments.
 * IsMetered matches a request against them only when its path lies under the module's own route
 * prefix, and braced segments act as wildcards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Welrivel.Fingate.Core.Entitlements;
using Welrivel.Fingate.Modules.TenantData;

namespace Welrivel.Fingate.Modules;

/// Names what a product module is and where it is reachable.
public sealed partial class FinGateModuleDescriptor
{
    /// <summary>
    /// Each entry is an upper-cased HTTP method and a template path split on "/" after its outer
    /// slashes are trimmed.
    /// </summary>
    private readonly List<(string Method, string[] Segments)> metered = new();

    public FinGateModuleDescriptor(string name, Version contractsVersion)
    {
        // A null name is rejected with ArgumentException rather than ArgumentNullException. A
        // valid name is 1 to 32 ASCII letters and digits starting with an upper-case letter.
        if (name == null || !NameRegex().IsMatch(name))
            throw new ArgumentException("A module name is PascalCase and matches " + NamePattern + ".", nameof(name));
        Name = name;
        ContractsVersion = contractsVersion ?? throw new ArgumentNullException(nameof(contractsVersion));
    }

    /// PascalCase, no hyphens.
    public const string NamePattern = @"^[A-Z][A-Za-z0-9]{0,31}$";

    public string Name { get; }

    public Version ContractsVersion { get; }

    /// <summary>
    /// For example, a module named "Payments" routes under "/api/payments" and has the base
    /// permission "Payments.Default".
    /// </summary>
    public string RoutePrefix => "/api/" + Name.ToLowerInvariant();

    public string BasePermission => Name + ".Default";

    public string EnablementFeature => FinGateModuleFeatures.Enabled(Name);

    /// The module's interface for a tenant's data; absent, there is none.
    public Type? TenantDataService { get; private set; }

    /// How long the module keeps its records; absent, no retention applies.
    public TimeSpan? RecordRetention { get; private set; }

    public Type? TenantDataRetentionService { get; private set; }

    /// Whether the module has a session API.
    public bool HasSessionApi { get; private set; }

    public FinGateModuleDescriptor WithSessionApi()
    {
        HasSessionApi = true;
        return this;
    }

    public FinGateModuleDescriptor WithTenantDataRetention<TService>()
        where TService : ITenantDataRetentionAppService
    {
        // The generic constraint would also accept a class that implements the interface, so the
        // interface-only rule is enforced at run time.
        if (!typeof(TService).IsInterface)
            throw new ArgumentException("The retention service is the module's interface, not its implementation.");
        TenantDataRetentionService = typeof(TService);
        return this;
    }

    public FinGateModuleDescriptor WithTenantData<TService>()
        where TService : ITenantDataAppService
    {
        if (!typeof(TService).IsInterface)
            throw new ArgumentException("The tenant data service is the module's interface, not its implementation.");
        TenantDataService = typeof(TService);
        return this;
    }

    public FinGateModuleDescriptor WithRecordRetention(TimeSpan retention)
    {
        // Zero and negative spans are rejected, because a retention that is present must be a
        // positive duration.
        if (retention <= TimeSpan.Zero)
            throw new ArgumentOutOfRangeException(nameof(retention));
        RecordRetention = retention;
        return this;
    }

    /// Registers an endpoint whose responses are metered.
    public FinGateModuleDescriptor WithMeteredEndpoint(string method, string path)
    {
        if (string.IsNullOrWhiteSpace(method) || string.IsNullOrWhiteSpace(path))
            throw new ArgumentException("A metered endpoint needs a method and a path.");
        // For example, ("get", "/loans/{id}/") is stored as ("GET", ["loans", "{id}"]).
        // Registering the same endpoint twice adds a duplicate entry, which does not change
        // matching because matching uses Any.
        metered.Add((method.ToUpperInvariant(), path.Trim('/').Split('/')));
        return this;
    }

    /// Whether a request to this module's own API is one whose responses it meters; segments in braces match any value.
    public bool IsMetered(string method, string path)
    {
        // The prefix must be followed by "/", so a request to the bare prefix is never metered.
        if (!path.StartsWith(RoutePrefix + "/", StringComparison.OrdinalIgnoreCase))
            return false;
        // Trace with prefix "/api/payments" and path "/api/payments/loans/42": the remainder
        // "loans/42" becomes ["loans", "42"]. This matches the template ["loans", "{id}"].
        var segments = path[(RoutePrefix.Length + 1)..].Trim('/').Split('/');
        // The method is compared without case, and the segment counts must be equal. A braced
        // template segment matches any non-empty value, and every other segment must equal the
        // request's segment, ignoring case.
        return metered.Any(m =>
            string.Equals(m.Method, method, StringComparison.OrdinalIgnoreCase) &&
            m.Segments.Length == segments.Length &&
            m.Segments.Zip(segments).All(p =>
                (p.First.StartsWith('{') && p.First.EndsWith('}') && p.Second.Length > 0) ||
                string.Equals(p.First, p.Second, StringComparison.OrdinalIgnoreCase)));
    }

    [GeneratedRegex(NamePattern)]
    private static partial Regex NameRegex();
}
