namespace Snippets
{
    /// <summary>
    /// Texts of the program.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// A hidden text; like the StringTable stand-in it is not decoded and stands for its own name.
        /// </summary>
        public const string String_391 = "String_391";

        public const string DiagnosticsDatabaseUpdateEntryMessage = "Upgrading the database to version {0}";
        public const string DiagnosticsDatabaseUpdateLeaveMessage = "Upgraded the database to version {0}";
        public const string DiagnosticsDatabaseUpdateExceptionMessage = "Upgrading the database to version {0} failed: {1}";

        /// <summary>
        /// Moves the sync queue rows whose IDs are listed ({0}, comma separated) to the front of the
        /// queue, keeping their order: their ID turns negative, and negative IDs are handed out first.
        /// </summary>
        public const string SyncQueueIDsClearanceSql = "UPDATE SyncQueue SET ID = -ID WHERE ID > 0 AND ID IN ({0})";
    }
}
