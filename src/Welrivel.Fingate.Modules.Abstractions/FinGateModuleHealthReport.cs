/*
 * A settable bag of report fields. Strings start empty and Checks starts as an empty dictionary,
 * so none of them is null by default.
 */
namespace Welrivel.Fingate.Modules;

public sealed class FinGateModuleHealthReport
{
    public string Status { get; set; } = "";
    public string Module { get; set; } = "";
    public string ContractsVersion { get; set; } = "";
    public Dictionary<string, string> Checks { get; set; } = new();
}
