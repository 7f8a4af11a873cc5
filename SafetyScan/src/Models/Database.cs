using System.Collections.Generic;
using System.Threading.Tasks;
using SQLite;

namespace SafetyScan.Models
{
    /// <summary>
    /// The local SQLite database; it holds the menu the web service last sent.
    /// </summary>
    public class Database
    {
        readonly SQLiteAsyncConnection _Connection;

        public Database(string path)
        {
            _Connection = new SQLiteAsyncConnection(path, Constants.Flags);
            _Connection.CreateTableAsync<MenuItem>().Wait();
        }

        public Task<List<MenuItem>> GetMenuAsync()
        {
            return _Connection.Table<MenuItem>().ToListAsync();
        }

        /// <summary>
        /// Deletes every menu row.
        /// </summary>
        public Task<int> DropMenuAsync()
        {
            return _Connection.DeleteAllAsync<MenuItem>();
        }

        public Task<int> SaveMenuAsync(MenuItem item)
        {
            return _Connection.InsertAsync(item);
        }
    }
}
