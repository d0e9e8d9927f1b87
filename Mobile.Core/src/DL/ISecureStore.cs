/*
 * Key-based secure storage contract for ISecureData items, in sync and async forms.
 */
using System.Threading.Tasks;

namespace Mobile.Core.DL
{
    public interface ISecureStore
    {
        /// <summary>
        /// Store and Remove return a bool. Retrieve requires T to have a parameterless constructor.
        /// </summary>
        bool Store(string key, ISecureData item);

        Task<bool> StoreAsync(string key, ISecureData item);

        Task<T> RetrieveAsync<T>(string key)
            where T : ISecureData, new();

        T Retrieve<T>(string key)
            where T : ISecureData, new();

        bool Remove(string key);
        Task<bool> RemoveAsync(string key);
    }
}
