/*
 * A mutable purge result. Counts start at zero, Module starts empty, and Completed is true until
 * set otherwise.
 */
namespace Welrivel.Fingate.Modules.TenantData;

public class TenantDataPurgeResultDto
{
    public Guid TenantId { get; set; }
    public string Module { get; set; } = "";
    public long Records { get; set; }
    public long Files { get; set; }
    public long SearchDocuments { get; set; }
    public bool Completed { get; set; } = true;
}
