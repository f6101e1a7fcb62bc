namespace Snippets
{
    /// <summary>
    /// Texts of the program.
    /// </summary>
    internal static class Resources
    {
        public const string DiagnosticsDatabaseUpdateEntryMessage = "Upgrading the database to version {0}";
        public const string DiagnosticsDatabaseUpdateLeaveMessage = "Upgraded the database to version {0}";
        public const string DiagnosticsDatabaseUpdateExceptionMessage = "Upgrading the database to version {0} failed: {1}";
    }
}
