/*
 * Two raw SQLite commands as extensions on a sqlite-net connection: a WAL checkpoint and a VACUUM
 * INTO copy of the database.
 */
using SQLite;

namespace Mobile.Core.DL.Extensions
{
    public static class SQLiteExtensions
    {
        public static int ForceWALCheckpoint(this SQLiteConnection sqliteConnection)
        => new SQLiteCommand(sqliteConnection) { CommandText = "PRAGMA wal_checkpoint;" }
        .ExecuteScalar<int>();

        /// <summary>
        /// VACUUM INTO writes a compacted copy to the path, bound as a parameter, and fails if that
        /// file already exists.
        /// </summary>
        public static int DatabaseVacuum(this SQLiteConnection sqliteConnection, string backupDatabasePath)
        => sqliteConnection.CreateCommand("VACUUM INTO ?;", backupDatabasePath)
        .ExecuteScalar<int>();
    }
}
