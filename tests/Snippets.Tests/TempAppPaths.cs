/*
 * Gives each instance its own random folder under the system temp path and builds every program
 * path inside it. Each folder getter creates its folder on every call, which does nothing if the
 * folder already exists, and returns the full path. The database path is only combined, so no file
 * is created.
 */
using System.IO;

/// <summary>
/// The program's paths in a fresh temporary folder.
/// </summary>
sealed class TempAppPaths : IAppPaths
{
    public readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    /// <summary>
    /// This field is public and writable, so a test can point the database at another file name
    /// within the same Root.
    /// </summary>
    public string DatabaseName = "Snippets.db";

    public string GetUserDataDatabaseFilePath() { return Path.Combine(Root, DatabaseName); }
    public string GetUserDataDatabaseBackupFolder() { return Directory.CreateDirectory(Path.Combine(Root, "Backup")).FullName; }
    public string GetSettingsFolder() { return Directory.CreateDirectory(Path.Combine(Root, "Settings")).FullName; }
    public string GetUserRedistJavaScriptFolder() { return Directory.CreateDirectory(Path.Combine(Root, "JavaScript")).FullName; }
    public string GetUserRedistCSharpFolder() { return Directory.CreateDirectory(Path.Combine(Root, "CSharp")).FullName; }
    public string GetDefaultProgramFolder() { return Root; }
}
