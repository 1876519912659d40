/*
 * Declares one application-service call that purges a tenant's data and returns per-kind counts.
 */
using Volo.Abp.Application.Services;

namespace Welrivel.Fingate.Modules.TenantData;

/// <summary>Core, not a module host, is the sole owner of this path and the sole caller.</summary>
public interface ITenantDataAppService : IApplicationService
{
    Task<TenantDataPurgeResultDto> PurgeAsync(Guid tenantId);
}
