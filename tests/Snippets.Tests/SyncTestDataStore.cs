using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

/// <summary>
/// The test user database (TestDataStore) with the sync queue table. A query it cannot run gives
/// no rows: the settings are read with a statement the program hides, so they start empty. One
/// statement at a time: the settings, the queue and the store write from their own threads.
/// </summary>
sealed class SyncTestDataStore : IDataStore
{
    public const string SyncQueueTable =
        "CREATE TABLE IF NOT EXISTS SyncQueue (ID INTEGER PRIMARY KEY AUTOINCREMENT, ObjectKey TEXT, ObjectType_Int INTEGER, Action_Int INTEGER, Timestamp_Utc DATETIME, Data TEXT)";

    readonly TestDataStore _database = new TestDataStore();
    readonly object _lock = new object();

    public SyncTestDataStore() { _database.ExecuteCommands(SyncQueueTable); }

    public void Run() { }
    public void CompactDatabase() { _database.CompactDatabase(); }
    public void ExecuteCommands(params string[] commands) { lock (_lock) _database.ExecuteCommands(commands); }
    public void ExecuteCommands(params ApiCall[] scripts) { lock (_lock) _database.ExecuteCommands(scripts); }
    public void Dispose() { _database.Dispose(); }

    public IEnumerable<TEntity> QueryCommand<TEntity>(string command)
    {
        lock (_lock)
        {
            try
            {
                return _database.QueryCommand<TEntity>(command);
            }
            catch (SQLiteException)
            {
                return Enumerable.Empty<TEntity>();
            }
        }
    }
}
