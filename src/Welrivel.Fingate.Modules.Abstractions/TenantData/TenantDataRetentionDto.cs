/*
 * A mutable retention answer. CanPurge defaults to false, and RetainedUntil stays null unless set.
 */
namespace Welrivel.Fingate.Modules.TenantData;

public class TenantDataRetentionDto
{
    public Guid TenantId { get; set; }
    public string Module { get; set; } = "";
    public bool CanPurge { get; set; }
    public DateTime? RetainedUntil { get; set; }
}
