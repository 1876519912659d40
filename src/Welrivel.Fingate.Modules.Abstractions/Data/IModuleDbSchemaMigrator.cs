/*
 * Declares one asynchronous call that takes no arguments and returns no result.
 */
namespace Welrivel.Fingate.Modules.Data;

/// <summary>Upgrades one module partition to the schema version shipped by its light core.</summary>
public interface IModuleDbSchemaMigrator
{
    Task MigrateAsync();
}
