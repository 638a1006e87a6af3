/*
 * A generic asynchronous create, read, update and delete contract keyed by string ids. Each write
 * returns a bool, and GetItemsAsync takes an optional forceRefresh flag.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SimpleQuiz.Services
{
    public interface IDataStore<T>
    {
        Task<bool> AddItemAsync(T item);
        Task<bool> UpdateItemAsync(T item);
        Task<bool> DeleteItemAsync(string id);
        Task<T> GetItemAsync(string id);
        Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false);
    }
}
