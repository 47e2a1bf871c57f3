/*
 * Each instance opens its own async connection to the shared database file, and App registers the
 * type as a singleton, so one instance serves each row type. Every operation goes through
 * Connection first. DeleteAll and Add pass on the row counts that sqlite-net returns.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using SQLite;
using Xamarin.Essentials;

namespace BrideLor.Mobile.Database
{
    /// <summary>
    /// One table of the app's SQLite database, a file in the app data folder; the table is made on
    /// first use.
    /// </summary>
    public class DbSet<T> : IDbSet<T> where T : new()
    {
        private readonly SQLiteAsyncConnection _connection = new SQLiteAsyncConnection(Path.Combine(FileSystem.AppDataDirectory, "BrideLor.db3"));
        /// <summary>
        /// Set after the first CreateTableAsync on this instance, so later calls skip it.
        /// </summary>
        private bool _created;

        public async Task<int> DeleteAll()
        {
            return await (await Connection().ConfigureAwait(false)).DeleteAllAsync<T>().ConfigureAwait(false);
        }

        public async Task<int> Add(T item)
        {
            return await (await Connection().ConfigureAwait(false)).InsertAsync(item).ConfigureAwait(false);
        }

        public async Task<List<T>> GetAllAsync()
        {
            return await (await Connection().ConfigureAwait(false)).Table<T>().ToListAsync().ConfigureAwait(false);
        }

        private async Task<SQLiteAsyncConnection> Connection()
        {
            if (!_created)
            {
                await _connection.CreateTableAsync<T>().ConfigureAwait(false);
                _created = true;
            }
            return _connection;
        }
    }
}
