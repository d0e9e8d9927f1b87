/*
 * Creates the local database and reports whether this run already did.
 */
namespace Veltenex.Mobile.Core.Managers.Database;

public interface IDatabaseManager
{
    Task CreateDatabaseAsync();
    bool HasDatabaseBeenCreatedForThisRun();
}
