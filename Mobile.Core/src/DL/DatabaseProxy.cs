/*
 * Wraps one SQLite connection to the app database and exposes create, read, update, delete, table,
 * vacuum and transaction operations, each in a synchronous and an async form. Each synchronous
 * member takes this instance's lock around its use of the shared connection. The async members
 * only run the matching synchronous member on a thread-pool task through Task.Run, so all locking
 * happens on the synchronous path. The connection is stored in a static property that every
 * constructor call replaces, so all instances use whichever connection was opened last, while each
 * instance has its own lock object. The "WithChildren" variants use SQLiteNetExtensions to save,
 * load or delete related entities recursively.
 */
using Mobile.Core.BL.Contracts;
using Mobile.Core.DL.Extensions;
using Mobile.Core.Utilities;
using SQLite;
using SQLiteNetExtensions.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Mobile.Core.DL
{
    public class DatabaseProxy : IAsyncDatabaseProxy
    {
        /// <summary>
        /// Resolves the database file location, so it must be set before DatabasePath is read; the
        /// constructor assigns it before opening the connection.
        /// </summary>
        public IPathUtility PathUtility { get; set; }
        /// <summary>
        /// Static, so it is shared by every instance and overwritten by each constructor call.
        /// </summary>
        protected static SQLiteConnection SyncConnection { get; set; }

        private const string DatabaseName = "ww.db3";
        /// <summary>
        /// Recomputed through PathUtility and written to the console on every read; CreateBackup
        /// derives its backup file name from it.
        /// </summary>
        public string DatabasePath
        {
            get
            {
                var path = PathUtility.GetAbsolutePath(DocumentPaths.Database, DatabaseName);
                System.Console.WriteLine("DB Path: " + path);
                return path;
            }
        }

        /// <summary>
        /// Per-instance lock held by every synchronous member while it touches SyncConnection,
        /// which serializes calls made through this proxy.
        /// </summary>
        private object lockSync = new object();

        public DatabaseProxy([NotNull] IPathUtility pathUtility)
        {
            PathUtility = pathUtility;
            // DatabasePath depends on PathUtility, so the assignment above must come first. The
            // flags ask SQLite for serialized threading and create the file if it is missing. The
            // trailing true is sqlite-net's storeDateTimeAsTicks setting.
            SyncConnection = new SQLiteConnection(DatabasePath, SQLiteOpenFlags.FullMutex | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, true);
        }

        public void ForceWALCheckpoint()
        {
            SyncConnection.ForceWALCheckpoint();
        }

        public string CreateBackup()
        {
            // For example, ".../ww.db3" becomes ".../ww_backup.db3"; Replace rewrites every ".db3"
            // in the path, including any in directory names.
            string backUpDatabasePath = DatabasePath.Replace(".db3", "_backup.db3");
            // Removes any earlier backup so the vacuum writes a fresh file at that path.
            PathUtility.DeleteFile(backUpDatabasePath);
            // This runs under the lock, so it cannot overlap a write or transaction on another
            // thread of this proxy.
            lock (lockSync)
            {
                SyncConnection.DatabaseVacuum(backUpDatabasePath);
            }
            // The caller receives the backup location, for example to copy or upload it.
            return backUpDatabasePath;
        }

        #region Tables

        /// <summary>
        /// The null check comes before Task.Run because the synchronous CreateTables does not
        /// check; with ConfigureAwait(false) the continuation does not resume on the captured
        /// context.
        /// </summary>
        public async Task CreateTablesAsync([NotNull] Type[] types)
        {
            if (types == null)
            {
                throw new ArgumentNullException(nameof(types));
            }
            await Task.Run(() => CreateTables(types)).ConfigureAwait(false);
        }

        /// <summary>
        /// One lock is held for the whole loop, but there is no transaction, so if one type throws,
        /// the tables created before it remain. sqlite-net's CreateTable also adds missing columns
        /// to an existing table.
        /// </summary>
        public void CreateTables([NotNull] Type[] types)
        {
            lock (lockSync)
            {
                foreach (var @type in types)
                {
                    SyncConnection.CreateTable(@type);
                }
            }
        }

        public void CreateTable<T>()
            where T : class
        {
            lock (lockSync)
            {
                SyncConnection.CreateTable<T>();
            }
        }

        public void DropTable<T>()
        {
            lock (lockSync)
            {
                SyncConnection.DropTable<T>();
            }
        }

        public async Task DropTableAsync<T>()
        {
            await Task.Run(() => DropTable<T>());
        }

        /// <summary>
        /// Builds a TableMapping from each runtime Type because the generic DropTable needs the
        /// type at compile time.
        /// </summary>
        public void DropTablesByTypes(Type[] types)
        {
            lock (lockSync)
            {
                foreach (var @type in types)
                {
                    SyncConnection.DropTable(new TableMapping(@type));
                }
            }
        }

        public async Task DropTablesByTypesAsync([NotNull] Type[] types)
        {
            if (types == null)
            {
                throw new ArgumentNullException(nameof(types));
            }

            await Task.Run(() => DropTablesByTypes(types)).ConfigureAwait(false);
        }

        /// <summary>
        /// GetTableInfo returns the table's column list, so an empty list means the table is
        /// absent. Any exception is swallowed and also reported as false; for example, a name with
        /// no table yields Count 0 and then false.
        /// </summary>
        public bool CheckTableExist(string tablename)
        {
            try
            {
                lock (lockSync)
                {
                    var array = SyncConnection.GetTableInfo(tablename);
                    return array.Count > 0;
                }
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region CreateAsync

        /// <summary>
        /// Insert adds a new row and fails on a primary-key clash. Use SaveAsync to overwrite an
        /// existing row.
        /// </summary>
        public async Task<int> InsertAsync<T>(T item)
            where T : IBusinessEntity, new()
        {
            return await Task.Run(() => Insert(item));
        }

        public async Task<int> SaveAsync<T>(T item)
            where T : IBusinessEntity, new()
        {
            return await Task.Run(() => Save(item));
        }

        /// <summary>
        /// Always runs the batch in a single transaction.
        /// </summary>
        public async Task SaveAsync<T>(IEnumerable<T> items)
            where T : IBusinessEntity, new()
        {
            await Task.Run(() => Save(items, true));
        }

        public async Task SaveWithChildrenAsync<T>([NotNull] T item)
            where T : IBusinessEntity, new()
        {
            await Task.Run(() => SaveWithChildren(item));
        }

        public async Task SaveWithChildrenAsync<T>(IEnumerable<T> items)
            where T : IBusinessEntity, new()
        {
            await Task.Run(() => SaveWithChildren(items));
        }

        #endregion

        #region Create

        public int Insert<T>([NotNull] T item)
            where T : IBusinessEntity, new()
        {
            lock (lockSync)
            {
                return SyncConnection.Insert(item);
            }
        }

        /// <summary>
        /// InsertOrReplace overwrites any existing row with the same primary key, so this acts as
        /// an upsert.
        /// </summary>
        public int Save<T>([NotNull] T item)
            where T : IBusinessEntity, new()
        {
            lock (lockSync)
            {
                return SyncConnection.InsertOrReplace(item);
            }
        }

        /// <summary>
        /// With runInTransaction, this class's own RunInTransaction takes lockSync again. Monitor
        /// locks are re-entrant on the same thread, so the nested lock succeeds. A failure then
        /// rolls back the whole batch; without a transaction, the rows saved before the failure
        /// stay.
        /// </summary>
        public void Save<T>(IEnumerable<T> items, bool runInTransaction = true)
            where T : IBusinessEntity, new()
        {
            lock (lockSync)
            {
                if (runInTransaction)
                {
                    RunInTransaction(() =>
                    {
                        foreach (var item in items)
                        {
                            SyncConnection.InsertOrReplace(item);
                        }
                    });
                }
                else
                {
                    foreach (var item in items)
                    {
                        SyncConnection.InsertOrReplace(item);
                    }
                }
            }
        }

        /// <summary>
        /// recursive: true makes SQLiteNetExtensions also insert or replace the related child
        /// entities, and their children in turn.
        /// </summary>
        public void SaveWithChildren<T>([NotNull] T item)
            where T : IBusinessEntity, new()
        {
            lock (lockSync)
            {
                SyncConnection.InsertOrReplaceWithChildren(item, recursive: true);
            }
        }

        public void SaveWithChildren<T>(IEnumerable<T> items)
            where T : IBusinessEntity, new()
        {
            lock (lockSync)
            {
                SyncConnection.InsertOrReplaceAllWithChildren(items, recursive: true);
            }
        }

        #endregion Create

        #region ReadAsync

        public async Task<T?> FirstOrDefaultWithChildrenAsync<T>()
            where T : class, IBusinessEntity, new()
        {
            return await Task.Run(FirstOrDefaultWithChildren<T>);
        }

        public async Task<T> FirstOrDefaultAsync<T>()
            where T : class, IBusinessEntity, new()
        {
            return await Task.Run(() => FirstOrDefault<T>());
        }

        public async Task<T?> FirstOrDefaultAsync<T>(Expression<Func<T, bool>> pred)
            where T : class, IBusinessEntity, new()
        {
            return await Task.Run(() => FirstOrDefault(pred));
        }

        public async Task<T> GetAsync<T>(object id)
            where T : class, IBusinessEntity, new()
        {
            return await Task.Run(() => Get<T>(id));
        }

        public async Task<T> GetAsync<T>([NotNull] T item)
            where T : class, IBusinessEntity, new()
        {
            return await Task.Run(() => Get(item));
        }

        public async Task<T?> GetWithChildrenAsync<T>(object id)
            where T : class, IBusinessEntity, new()
        {
            return await Task.Run(() => GetWithChildren<T>(id));
        }

        public async Task<IEnumerable<T>> AllAsync<T>()
            where T : class, IBusinessEntity, new()
        {
            return await Task.Run(() => All<T>()).ConfigureAwait(false);
        }

        public async Task<IEnumerable<T>> AllWithChildrenAsync<T>()
            where T : class, IBusinessEntity, new()
        {
            return await Task.Run(AllWithChildren<T>);
        }

        public async Task GetChildrenAsync<T>(IEnumerable<T> items)
           where T : class, IBusinessEntity, new()
        {
            await Task.Run(() => GetChildren(items)).ConfigureAwait(false);
        }

        public async Task GetChildrenAsync<T>(T item)
            where T : class, IBusinessEntity, new()
        {
            await Task.Run(() => GetChildren(item));
        }

        public async Task<IEnumerable<T>?> WhereAsync<T>([NotNull] Expression<Func<T, bool>> pred)
            where T : class, IBusinessEntity, new()
        {
            return await Task.Run(() => Where(pred));
        }

        public async Task<IEnumerable<T>> QueryAsync<T>(string query)
            where T : class, IBusinessEntity, new()
        {
            return await Task.Run(() => Query<T>(query));
        }

        #endregion ReadAsync

        #region ReadSync

        /// <summary>
        /// Takes the first row the table returns, with no ordering, then loads its relationships
        /// recursively. Returns null when the table is empty.
        /// </summary>
        public T? FirstOrDefaultWithChildren<T>()
            where T : class, IBusinessEntity, new()
        {
            lock (lockSync)
            {
                var item = SyncConnection.Table<T>().FirstOrDefault();
                if (item != null)
                {
                    SyncConnection.GetChildren(item, recursive: true);
                }
                return item;
            }
        }

        public T? FirstOrDefault<T>()
            where T : class, IBusinessEntity, new()
        {
            lock (lockSync)
            {
                return SyncConnection.Table<T>().FirstOrDefault();
            }
        }

        /// <summary>
        /// sqlite-net's Find returns null when no row has this primary key, so callers must handle
        /// null despite the non-nullable return type.
        /// </summary>
        public T Get<T>(object id)
            where T : class, IBusinessEntity, new()
        {
            lock (lockSync)
            {
                return SyncConnection.Find<T>(id);
            }
        }

        /// <summary>
        /// Looks up the stored row by the entity's Id from IBusinessEntity, so the result is the
        /// persisted copy rather than the argument.
        /// </summary>
        public T Get<T>([NotNull] T item)
            where T : class, IBusinessEntity, new()
        {
            lock (lockSync)
            {
                return SyncConnection.Find<T>(item.Id);
            }
        }

        /// <summary>
        /// Unlike Table-based reads, this loads the children of every matching row recursively,
        /// which can be costly for large result sets.
        /// </summary>
        public IEnumerable<T> Where<T>([NotNull] Expression<Func<T, bool>> pred)
            where T : class, IBusinessEntity, new()
        {
            lock (lockSync)
            {
                return SyncConnection.GetAllWithChildren(pred, true);
            }
        }

        /// <summary>
        /// Loads every match, with its children, and then takes the first in memory; it does not
        /// limit the query to one row.
        /// </summary>
        public T? FirstOrDefault<T>([NotNull] Expression<Func<T, bool>> pred)
            where T : class, IBusinessEntity, new()
        {
            lock (lockSync)
            {
                return SyncConnection.GetAllWithChildren(pred, true).FirstOrDefault();
            }
        }

        public T? GetWithChildren<T>(object id)
            where T : class, IBusinessEntity, new()
        {
            lock (lockSync)
            {
                var item = SyncConnection.Find<T>(id);
                if (item != null)
                {
                    SyncConnection.GetChildren(item, recursive: true);
                }
                return item;
            }
        }

        /// <summary>
        /// TableQuery is deferred, so the lock covers only the creation of the query; the SELECT
        /// runs when the caller enumerates the result.
        /// </summary>
        public IEnumerable<T> All<T>()
            where T : class, IBusinessEntity, new()
        {
            lock (lockSync)
            {
                return SyncConnection.Table<T>();
            }
        }

        /// <summary>
        /// A null filter selects every row; the children of each row are then loaded recursively.
        /// </summary>
        public IEnumerable<T> AllWithChildren<T>()
            where T : class, IBusinessEntity, new()
        {
            lock (lockSync)
            {
                return SyncConnection.GetAllWithChildren<T>(null, recursive: true);
            }
        }

        /// <summary>
        /// The lock is held once for the whole loop, so all items are filled without other proxy
        /// calls in between.
        /// </summary>
        public void GetChildren<T>(IEnumerable<T> items)
            where T : class, IBusinessEntity, new()
        {
            lock (lockSync)
            {
                foreach (var item in items)
                {
                    SyncConnection.GetChildren(item, recursive: true);
                }
            }
        }

        public void GetChildren<T>(T item)
            where T : class, IBusinessEntity, new()
        {
            lock (lockSync)
            {
                SyncConnection.GetChildren(item, recursive: true);
            }
        }

        /// <summary>
        /// The SQL text runs as given, with no parameters, and the results are mapped onto T by
        /// column name.
        /// </summary>
        public IEnumerable<T> Query<T>(string query)
            where T : class, IBusinessEntity, new()
        {
            lock (lockSync)
            {
                return SyncConnection.Query<T>(query);
            }
        }

        /// <summary>
        /// Returns the deferred query itself, so filters and ordering added by the caller run
        /// later, outside the lock.
        /// </summary>
        public TableQuery<T> Table<T>()
            where T : class, IBusinessEntity, new()
        {
            lock (lockSync)
            {
                return SyncConnection.Table<T>();
            }
        }

        public void EnableTrace(bool enable)
        {
        }

        #endregion ReadSync

        #region Update

        public async Task UpdateAsync<T>(T item)
        {
            await Task.Run(() => Update(item));
        }

        public async Task UpdateAsync<T>(IEnumerable<T> items)
        {
            await Task.Run(() => Update(items));
        }

        public async Task UpdateWithChildrenAsync<T>(T item)
        {
            await Task.Run(() => UpdateWithChildren(item));
        }

        public async Task UpdateWithChildrenAsync<T>(IEnumerable<T> items)
        {
            await Task.Run(() => UpdateWithChildren(items));
        }

        /// <summary>
        /// Matches the row by primary key; if no row matches, nothing is written and no error is
        /// raised.
        /// </summary>
        public void Update<T>([NotNull] T item)
        {
            lock (lockSync)
            {
                SyncConnection.Update(item);
            }
        }

        /// <summary>
        /// sqlite-net's UpdateAll wraps the updates in a transaction by default, so the batch is
        /// applied all together or not at all.
        /// </summary>
        public void Update<T>([NotNull] IEnumerable<T> items)
        {
            lock (lockSync)
            {
                SyncConnection.UpdateAll(items);
            }
        }

        /// <summary>
        /// Unlike Update, this uses InsertOrReplace, so an entity with no stored row is inserted,
        /// along with its children.
        /// </summary>
        public void UpdateWithChildren<T>([NotNull] T item)
        {
            lock (lockSync)
            {
                SyncConnection.InsertOrReplaceWithChildren(item, recursive: true);
            }
        }

        public void UpdateWithChildren<T>(IEnumerable<T> items)
        {
            lock (lockSync)
            {
                SyncConnection.InsertOrReplaceAllWithChildren(items, recursive: true);
            }
        }

        #endregion

        #region DeleteAsync

        public async Task DeleteAsync<T>(object id)
            where T : IBusinessEntity, new()
        {
            await Task.Run(() => Delete<T>(id));
        }

        public async Task DeleteAsync<T>(T item)
            where T : IBusinessEntity, new()
        {
            await Task.Run(() => Delete(item));
        }

        public async Task DeleteAsync<T>(IEnumerable<T> items)
            where T : IBusinessEntity, new()
        {
            await Task.Run(() => Delete(items));
        }

        public async Task DeleteWithChildrenAsync<T>(T item)
            where T : IBusinessEntity, new()
        {
            await Task.Run(() => DeleteWithChildren(item));
        }

        public async Task DeleteWithChildrenAsync<T>(IEnumerable<T> items) where T : IBusinessEntity, new()
        {
            await Task.Run(() => DeleteWithChildren(items));
        }

        public async Task DeleteAllIdsAsync<T>(IEnumerable<object> ids) where T : IBusinessEntity, new()
        {
            await Task.Run(() => DeleteAllIds<T>(ids));
        }

        public async Task DeleteAllAsync<T>(IEnumerable<T> items, bool recursive = false)
            where T : IBusinessEntity, new()
        {
            await Task.Run(() => DeleteAll(items, recursive));
        }

        public async Task DeleteAllAsync<T>()
            where T : IBusinessEntity, new()
        {
            await Task.Run(() => DeleteAll<T>());
        }

        public async Task DeleteAllAsync(Type t)
        {
            await Task.Run(() => DeleteAll(t));
        }

        public async Task DeleteWhereAsync<T>(Expression<Func<T, bool>> pred) where T : class, IBusinessEntity, new()
        {
            await Task.Run(() => Delete<T>(pred));
        }

        /// <summary>
        /// Deletes the row of table T whose primary key equals id.
        /// </summary>
        public void Delete<T>(object id)
            where T : IBusinessEntity, new()
        {
            lock (lockSync)
            {
                SyncConnection.Delete<T>(id);
            }
        }

        public void Delete<T>(T item)
            where T : IBusinessEntity, new()
        {
            lock (lockSync)
            {
                SyncConnection.Delete(item);
            }
        }

        /// <summary>
        /// Deletes only the given entities. DeleteAll&lt;T&gt;() with no arguments empties the
        /// whole table instead.
        /// </summary>
        public void Delete<T>(IEnumerable<T> items)
            where T : IBusinessEntity, new()
        {
            lock (lockSync)
            {
                SyncConnection.DeleteAll(items);
            }
        }

        /// <summary>
        /// sqlite-net translates the predicate into a single DELETE ... WHERE statement, so the
        /// rows are never loaded.
        /// </summary>
        public void Delete<T>(Expression<Func<T, bool>> pred) where T : class, IBusinessEntity, new()
        {
            lock (lockSync)
            {
                SyncConnection.Table<T>().Delete(pred);
            }
        }

        /// <summary>
        /// recursive: true lets SQLiteNetExtensions delete the related children along with the
        /// entity.
        /// </summary>
        public void DeleteWithChildren<T>(T item)
            where T : IBusinessEntity, new()
        {
            lock (lockSync)
            {
                SyncConnection.Delete(item, recursive: true);
            }
        }

        public void DeleteWithChildren<T>(IEnumerable<T> items) where T : IBusinessEntity, new()
        {
            lock (lockSync)
            {
                SyncConnection.DeleteAll(items, recursive: true);
            }
        }

        /// <summary>
        /// Removes every row of T whose primary key is among ids.
        /// </summary>
        public void DeleteAllIds<T>(IEnumerable<object> ids)
        {
            lock (lockSync)
            {
                SyncConnection.DeleteAllIds<T>(ids);
            }
        }

        public void DeleteAll<T>(IEnumerable<T> items, bool recursive = false)
            where T : IBusinessEntity, new()
        {
            lock (lockSync)
            {
                SyncConnection.DeleteAll(items, recursive);
            }
        }

        /// <summary>
        /// Empties the table but keeps its definition.
        /// </summary>
        public void DeleteAll<T>()
        {
            lock (lockSync)
            {
                SyncConnection.DeleteAll<T>();
            }
        }

        /// <summary>
        /// Runtime-type form of DeleteAll&lt;T&gt;(), mapping the Type to its table first.
        /// </summary>
        public void DeleteAll(Type t)
        {
            lock (lockSync)
            {
                TableMapping table = new TableMapping(t);
                SyncConnection.DeleteAll(table);
            }
        }

        #endregion

        #region Vacuum
        /// <summary>
        /// VACUUM rebuilds the database file to reclaim free pages. SQLite rejects it inside an
        /// open transaction, so it must not be called from a RunInTransaction action.
        /// </summary>
        public void Vacuum()
        {
            lock (lockSync)
            {
                SyncConnection.Execute("VACUUM;");
            }
        }

        public async Task VacuumAsync<T>()
        {
            await Task.Run(() => Vacuum());
        }
        #endregion


        #region Advanced

        public async Task<int> GetCountRowsAsync(string query)
        {
            return await Task.Run(() => GetCountRows(query));
        }

        public async Task<int> GetCountRowsAsync(string query, params object[] param)
        {
            return await Task.Run(() => GetCountRows(query, param));
        }

        /// <summary>
        /// ExecuteScalar returns the first column of the first row. For example, "SELECT COUNT(*)
        /// FROM T" over 42 rows returns 42.
        /// </summary>
        public int GetCountRows(string query)
        {
            lock (lockSync)
            {
                return SyncConnection.ExecuteScalar<int>(query);
            }
        }

        /// <summary>
        /// The values in param bind in order to the ? placeholders in the query.
        /// </summary>
        public int GetCountRows(string query, params object[] param)
        {
            lock (lockSync)
            {
                return SyncConnection.ExecuteScalar<int>(query, param);
            }
        }

        /// <summary>
        /// The lock is held for the whole transaction, so other calls through this proxy wait until
        /// it ends. Calls made from the action on the same thread re-enter the lock. sqlite-net
        /// commits when the action returns and rolls back and rethrows if it throws.
        /// </summary>
        public void RunInTransaction(Action action)
        {
            lock (lockSync)
            {
                SyncConnection.RunInTransaction(() => action.Invoke());
            }
        }

        public async Task RunInTransactionAsync(Action action)
        {
            await Task.Run(() => RunInTransaction(action));
        }
        #endregion Advanced
    }
}
