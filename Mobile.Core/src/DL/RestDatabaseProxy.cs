/*
 * Synchronous and thread-pool CRUD over a SQLite table of queued HTTP messages, plus WAL
 * checkpoint, backup and vacuum helpers. The constructor opens the connection and ensures the
 * table exists, so it must run before any other member. Each data operation takes this instance's
 * lock before touching the connection. Each Async method runs its synchronous twin through
 * Task.Run and does not resume on the caller's context.
 */
using System;
using System.Collections.Generic;
using Mobile.Core.BL;
using System.Threading.Tasks;
using SQLite;
using Mobile.Core.Utilities;
using Mobile.Core.DL.Extensions;
using System.IO;

namespace Mobile.Core.DL
{
    public class RestDatabaseProxy
    {
        private object lockSync = new object();
        private static readonly string DatabaseName = "cyvatra.http.db3";
        private static SQLiteConnection SyncConnection;


        public IPathUtility PathUtility { get; set; }

        public RestDatabaseProxy(IPathUtility pathUtility)
        {
            PathUtility = pathUtility;

            // FullMutex opens the connection in serialized mode, and the final true stores
            // DateTime values as ticks; the connection is static and replaced by each new
            // instance.
            SyncConnection = new SQLiteConnection(DatabasePath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex | SQLiteOpenFlags.Create, true);
            // Creates the table if absent and adds any columns missing from an existing one.
            SyncConnection.CreateTable<QueuableHttpMessage>();
        }

        public string DatabasePath => PathUtility.GetAbsolutePath(DocumentPaths.Database, DatabaseName);

        public int Insert(QueuableHttpMessage message)
        {
            lock (lockSync)
            {
                SyncConnection.Insert(message);
                // sqlite-net writes the generated key back into the AutoIncrement Id, so the new
                // row id is returned.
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
                // Returns the table query itself; rows are read only when the caller enumerates
                // it.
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
        /// Takes no lock and returns the first column of the checkpoint result.
        /// </summary>
        public void ForceWALCheckpoint()
            => SyncConnection.ForceWALCheckpoint();

        public string CreateBackup()
        {
            // For example, a database at a path ending x.db3 gets its backup at x_backup.db3 in
            // the same folder.
            string backupDatabaseName = DatabasePath.Replace(".db3", "_backup.db3");

            // VACUUM INTO fails when the target exists, so any earlier backup is deleted first.
            PathUtility.DeleteFile(backupDatabaseName);

            SyncConnection.DatabaseVacuum(backupDatabaseName);

            return backupDatabaseName;
        }

        public void Vacuum()
        {
            lock (lockSync)
            {
                // Rebuilds the database file in place to reclaim free pages, holding the lock for
                // the whole rebuild.
                SyncConnection.Execute("VACUUM;");
            }
        }
    }
}
