/*
 * Async CRUD contract for one IBusinessEntity type over a settable DatabaseProxy, with single-item
 * and batch overloads.
 */
using Mobile.Core.BL.Contracts;
using Mobile.Core.DL;
using SQLite;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Mobile.Core.DAL
{
	public interface IRepository<T> where T : IBusinessEntity
	{
        DatabaseProxy DatabaseProxy { get; set; }
		Task InsertAsync(T item);
		Task InsertAsync(IEnumerable<T> items);
		Task<T> FirstOrDefaultAsync();
		Task<IEnumerable<T>> AllAsync();
		Task UpdateAsync(T item);
		Task UpdateAsync(IEnumerable<T> items);
		Task DeleteAsync(T item);
		Task DeleteAsync(IEnumerable<T> item);
		Task DeleteAllAsync();
	}
}
