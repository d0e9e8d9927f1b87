/*
 * The same queue store as the general HTTP message proxy, but on its own SQLite file, so
 * telematics requests are stored, backed up and vacuumed apart from the others. The constructor
 * opens the connection and creates the table, and must run before any other member. Data
 * operations lock on this instance, and each Async method runs its synchronous twin on the thread
 * pool without returning to the caller's context.
 */
using System;
using System.Collections.Generic;
using Mobile.Core.BL;
using System.Threading.Tasks;
using SQLite;
using Mobile.Core.Utilities;
using Mobile.Core.DL.Extensions;

namespace Mobile.Core.DL.Telematics
{
    public class TelematicsRestDatabaseProxy
    {
        private object lockSync = new object();
        private static readonly string DatabaseName = "cyvatra.telematics.db3";
        private static SQLiteConnection SyncConnection;


        public IPathUtility PathUtility { get; set; }

        public TelematicsRestDatabaseProxy(IPathUtility pathUtility)
        {
            PathUtility = pathUtility;

            // Serialized mode via FullMutex, with DateTime stored as ticks; the static connection
            // is replaced whenever another instance is constructed.
            SyncConnection = new SQLiteConnection(DatabasePath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex | SQLiteOpenFlags.Create, true);
            // Creates the table on first use and adds columns that an older file lacks.
            SyncConnection.CreateTable<QueuableHttpMessage>();
        }

        public string DatabasePath => PathUtility.GetAbsolutePath(DocumentPaths.Database, DatabaseName);

        public int Insert(QueuableHttpMessage message)
        {
            lock (lockSync)
            {
                SyncConnection.Insert(message);
                // The AutoIncrement Id is filled in by the insert, so the caller receives the new
                // row's key.
                return message.Id;
            }
        }

        public async Task<int> InsertAsync(QueuableHttpMessage message)
            => await Task
                    .Run(() => Insert(message))
                    .ConfigureAwait(false);

        public IEnumerable<QueuableHttpMessage> All()
        {
            lock (lockSync)
            {
                // The query is handed back unevaluated; enumerating it is what reads the rows.
                return SyncConnection.Table<QueuableHttpMessage>();
            }
        }

        public async Task<IEnumerable<QueuableHttpMessage>> AllAsync()
           => await Task
                   .Run(() => All())
                   .ConfigureAwait(false);

        public void Delete(QueuableHttpMessage message)
        {
            lock (lockSync)
            {
                SyncConnection.Delete(message);
            }
        }

        public async Task DeleteAsync(QueuableHttpMessage message)
            => await Task
                .Run(() => Delete(message))
                .ConfigureAwait(false);

        public void DeleteAll()
        {
            lock (lockSync)
            {
                SyncConnection.DeleteAll<QueuableHttpMessage>();
            }
        }

        public async Task DeleteAllAsync()
            => await Task
                .Run(() => DeleteAll())
                .ConfigureAwait(false);

        public void Update(QueuableHttpMessage message)
        {
            lock (lockSync)
            {
                SyncConnection.Update(message);
            }
        }

        public async Task UpdateAsync(QueuableHttpMessage message)
            => await Task
                .Run(() => Update(message))
                .ConfigureAwait(false);

        /// <summary>
        /// No lock is taken; the value is the first column of the checkpoint row, 1 when blocked
        /// and 0 otherwise.
        /// </summary>
        public void ForceWALCheckpoint()
            => SyncConnection.ForceWALCheckpoint();

        public string CreateBackup()
        {
            // For example, a file ending x.db3 is backed up as x_backup.db3 beside it.
            string backupDatabaseName = DatabasePath.Replace(".db3", "_backup.db3");

            // An existing backup would make VACUUM INTO fail, so it is removed first.
            PathUtility.DeleteFile(backupDatabaseName);

            SyncConnection.DatabaseVacuum(backupDatabaseName);

            return backupDatabaseName;
        }

        public void Vacuum()
        {
            lock (lockSync)
            {
                // Rewrites the whole file to drop free pages, under the same lock as the data
                // operations.
                SyncConnection.Execute("VACUUM;");
            }
        }
    }
}
