namespace Snippets.Database.SnippetsDatabase
{
    /// <summary>
    /// Statements of the sync queue, table SyncQueue(ID INTEGER PRIMARY KEY AUTOINCREMENT, ObjectKey,
    /// ObjectType_Int, Action_Int, Timestamp_Utc, Data). Items are handed out in the order they were
    /// added, except that rows moved to the front (negative ID, see
    /// Snippets.Resources.SyncQueueIDsClearanceSql) come first, in their own order.
    /// </summary>
    internal static class UpdateCommands
    {
        /// <summary>
        /// Parameters: the properties of a SyncQueueItem.
        /// </summary>
        public const string AddToSyncQueue =
            "INSERT INTO SyncQueue (ObjectKey, ObjectType_Int, Action_Int, Timestamp_Utc, Data) VALUES (@ObjectKey, @ObjectType_Int, @Action_Int, @Timestamp_Utc, @Data)";

        public const string SelectSingleSyncItem =
            "SELECT ID, ObjectKey, ObjectType_Int, Action_Int, Timestamp_Utc, Data FROM SyncQueue ORDER BY ID >= 0, ABS(ID) LIMIT 1";

        /// <summary>
        /// Parameter: a ValueBox holding the ID.
        /// </summary>
        public const string DeleteSyncItemById = "DELETE FROM SyncQueue WHERE ID = @Value";

        public const string SelectSyncQueueItemsCount = "SELECT COUNT(*) FROM SyncQueue";

        public const string GetAllSyncQueueItems =
            "SELECT ID, ObjectKey, ObjectType_Int, Action_Int, Timestamp_Utc, Data FROM SyncQueue ORDER BY ID >= 0, ABS(ID)";
    }
}
