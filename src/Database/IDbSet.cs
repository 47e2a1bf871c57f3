/*
 * Async access to one table: insert a row, read every row, or delete them all.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrideLor.Mobile.Database
{
    public interface IDbSet<T> where T : new()
    {
        Task<int> DeleteAll();
        Task<int> Add(T item);
        Task<List<T>> GetAllAsync();
    }
}
