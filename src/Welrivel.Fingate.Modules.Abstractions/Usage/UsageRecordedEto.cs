/*
 * Carries one usage fact as an event. WithCaller fills the caller fields from a principal and
 * returns the same instance, so the caller details can be added in a chain.
 */
using System.Security.Claims;
using Volo.Abp.EventBus;
using Welrivel.Fingate.Modules;

namespace Welrivel.Fingate.Core.Entitlements;

/// <summary>Module-to-Core billing fact. One instance owns one deterministic usage journal key.</summary>
[EventName("FinGate.UsageRecorded")]
public sealed class UsageRecordedEto
{
    /// <summary>
    /// Nothing in this type assigns EventId, so it stays Guid.Empty unless the publisher sets it.
    /// </summary>
    public Guid EventId { get; set; }
    public Guid TenantId { get; set; }
    public string Module { get; set; } = "";
    /// <summary>
    /// Quantity defaults to 1, so an event that never sets it counts as a single unit.
    /// </summary>
    public long Quantity { get; set; } = 1;
    public DateTime OccurredAt { get; set; }
    // Copied from FinGateCaller when a module publishes under an external admission.
    public Guid? IntegrationId { get; set; }
    public string? EndUserSource { get; set; }
    public string? EndUserId { get; set; }
    public Guid? AdmissionId { get; set; }

    public UsageRecordedEto WithCaller(ClaimsPrincipal? principal)
    {
        AdmissionId = FinGateCaller.AdmissionId(principal);
        IntegrationId = FinGateCaller.IntegrationId(principal);
        // End-user details are looked up only when an integration id is present. Otherwise both
        // end-user fields are reset to null, which also overwrites any values set earlier.
        var endUser = IntegrationId is null ? null : FinGateEndUser.Find(principal);
        EndUserSource = endUser?.Source;
        EndUserId = endUser?.UserId;
        return this;
    }
}
