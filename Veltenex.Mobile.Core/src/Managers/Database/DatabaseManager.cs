/*
 * Builds the local database schema from every concrete class in this assembly that derives from
 * VeltenexBusinessEntityBase, and recovers from a failed build by dropping those tables and
 * creating them again. CreateDatabaseAsync is the entry point. It tries creation once. If that
 * fails, it keeps the last logged-in user from the user manager, drops all entity tables, creates
 * them again and then restores that user. After either path it sets a flag, which
 * HasDatabaseBeenCreatedForThisRun reports for the lifetime of this instance.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Mobile.Core.DL;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.User;

namespace Veltenex.Mobile.Core.Managers.Database
{
    public class DatabaseManager : IDatabaseManager
    {
        /// <summary>
        /// Logger class initialized
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// Represents the database proxy implementation.
        /// </summary>
        private readonly DatabaseProxy dbProxy;

        /// <summary>
        /// Represents the user manager implementation
        /// </summary>
        private readonly IUserManager userManager;

        /// <summary>
        /// Represents the database has been created for this run variable.
        /// </summary>
        private bool databaseCreated;

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseManager"/> class.
        /// </summary>
        public DatabaseManager(ILogger logger, DatabaseProxy dbProxy, IUserManager userManager)
        {
          this.logger = logger;
          this.dbProxy = dbProxy;
          this.userManager = userManager;
        }

        /// <summary>
        /// Creates the tables async.
        /// </summary>
        /// <returns>Returns an awaitable task.</returns>
        private Task CreateTablesAsync()
        {
            logger.Info("DatabaseManager CreateTables");
            
            var businessEntityType = typeof(VeltenexBusinessEntityBase);

            // The table set is found by reflection. It is every class in the assembly holding
            // DatabaseManager that is assignable to the base type, which includes the base type
            // itself when it is a class, because only IsClass is tested.
            return dbProxy.CreateTablesAsync(Assembly.GetAssembly(typeof(DatabaseManager)).GetTypes().Where(t => businessEntityType.IsAssignableFrom(t) && t.IsClass).ToArray());
        }

        /// <summary>
        /// Drops the tables async.
        /// </summary>
        /// <returns>Returns an awaitable task.</returns>
        private Task DropAllTablesAsync()
        {
            logger.Info("DatabaseManager DropAllTables");

            var businessEntityType = typeof(VeltenexBusinessEntityBase);

            // Uses the same type filter as CreateTablesAsync, so the drop and the create cover the
            // same set of tables.
            return this.dbProxy.DropTablesByTypesAsync(Assembly.GetAssembly(typeof(DatabaseManager)).GetTypes().Where(t => businessEntityType.IsAssignableFrom(t) && t.IsClass).ToArray());
        }

        /// <summary>
        /// Creates the database async.
        /// </summary>
        /// <returns>Returns an awaitable task.</returns>
        public async Task CreateDatabaseAsync()
        {
            // CreateDatabaseTablesAsync catches and logs the first attempt's failure itself, so a
            // false here means creation threw, not that an exception reached this method.
            if (!await this.CreateDatabaseTablesAsync())
            {
                // Before dropping all the database tables keep a local copy of the last logged in user
                LastLoggedInUser user = this.userManager.GetLastLoggedInUser();

                // Drop the database tables
                await this.DropAllTablesAsync();

                // Create the database tables back again
                bool result = await this.CreateDatabaseTablesAsync();

                // The result of the second attempt is only logged, and a second failure does not
                // stop the flag below from being set.
                this.logger.Info($"DATABASE RESTORED {result}");

                // Set the last logged in user back
                if (user != null)
                    this.userManager.SetLastLoggedInUser(user);
            }

            // Set on both the direct path and the recovery path, so it means creation was
            // attempted rather than that it succeeded.
            this.databaseCreated = true;
        }

        /// <summary>
        /// Creates the database tables async.
        /// </summary>
        /// <returns>If success true, otherwise false.</returns>
        private async Task<bool> CreateDatabaseTablesAsync()
        {
            var success = false;

            try
            {
                // Create the database tables
                await this.CreateTablesAsync();
                // Reached only when CreateTablesAsync finished without throwing.
                success = true;
            }
            catch (Exception ex)
            {
                // Any exception is swallowed here and turned into a false result, which
                // CreateDatabaseAsync uses to start the drop-and-recreate path.
                this.logger.Error($"Database Creation Failure : [{ex}]");
            }

            return success;
        }

        /// <summary>
        /// Determines whether the database has been created for this run.
        /// </summary>
        /// <returns>true if the database is created, false if otherwise.</returns>
        public bool HasDatabaseBeenCreatedForThisRun()
        {
            // Stays false until CreateDatabaseAsync completes, and nothing here resets it.
            return this.databaseCreated;
        }
    }
}
