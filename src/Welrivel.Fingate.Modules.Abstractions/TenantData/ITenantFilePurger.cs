/*
 * Declares one call that purges a tenant's files in a named container and returns a long.
 * Cancellation defaults to none.
 */
namespace Welrivel.Fingate.Modules.TenantData;

/// <summary>Best-effort in the FinGate tenant-deletion saga; swallowing is a deliberate anti-corruption choice.</summary>
public interface ITenantFilePurger
{
    Task<long> PurgeAsync(string containerName, Guid tenantId, CancellationToken cancellationToken = default);
}
