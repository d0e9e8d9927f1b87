/*
 * Async database contract that creates tables for an array of Types.
 */
using System;
using SQLite;
using Mobile.Core.BL.Contracts;
using System.Threading.Tasks;

namespace Mobile.Core.DL
{
    public interface IAsyncDatabaseProxy
    {
        Task CreateTablesAsync(Type[] types);
    }
}
