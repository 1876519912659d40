/*
 * Declares one application-service call that reports, for a tenant, whether its data can be purged
 * and until when it is retained.
 */
using Volo.Abp.Application.Services;

namespace Welrivel.Fingate.Modules.TenantData;

/// <summary>Called by Core after tenant validation; modules do not expose the legacy route.</summary>
public interface ITenantDataRetentionAppService : IApplicationService
{
    Task<TenantDataRetentionDto> GetRetentionAsync(Guid tenantId);
}
