/*
 * A generic repository that forwards every read, insert, update and delete for entity type T to
 * the DatabaseProxy it was given, awaiting the proxy's task. It adds no caching or validation of
 * its own. Behaviour on null, missing or duplicate items is therefore whatever DatabaseProxy does.
 */
using System;
using Mobile.Core.DL;
using Mobile.Core.BL.Contracts;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Mobile.Core.DAL
{
    /// <summary>
    /// T must be a class implementing IBusinessEntity with a public parameterless constructor.
    /// </summary>
    public class Repository<T> : IRepository<T> where T : class, IBusinessEntity, new()
    {
        public DatabaseProxy DatabaseProxy { get; set; }

        /// <summary>
        /// The proxy is stored unchecked, so a null proxy fails only at the first data call.
        /// </summary>
        public Repository(DatabaseProxy proxy)
        {
            DatabaseProxy = proxy;
        }

        /// <summary>
        /// The only virtual member, so a derived repository can change how the single entity is
        /// chosen but not how the others work.
        /// </summary>
        public virtual async Task<T> FirstOrDefaultAsync()
        {
            return await DatabaseProxy.FirstOrDefaultAsync<T>();
        }

        public async Task InsertAsync(T item)
        {
            await DatabaseProxy.SaveAsync(item);
        }

        public async Task InsertAsync(IEnumerable<T> items)
        {
            await DatabaseProxy.SaveAsync(items);
        }

        public async Task<IEnumerable<T>> AllAsync()
        {
            return await DatabaseProxy.AllAsync<T>();
        }

        public async Task UpdateAsync(T item)
        {
            await DatabaseProxy.UpdateAsync(item);
        }

        public async Task UpdateAsync(IEnumerable<T> items)
        {
            await DatabaseProxy.UpdateAsync(items);
        }

        public async Task DeleteAsync(T item)
        {
            await DatabaseProxy.DeleteAsync(item);
        }

        public async Task DeleteAsync(IEnumerable<T> item)
        {
            await DatabaseProxy.DeleteAsync(item);
        }

        public async Task DeleteAllAsync()
        {
            await DatabaseProxy.DeleteAllAsync<T>();
        }
    }
}
