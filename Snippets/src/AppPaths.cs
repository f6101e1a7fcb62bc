using System;
using System.IO;
using System.Reflection;

/// <summary>
/// Paths under the user's application data folder; each folder is created when it is asked for,
/// so callers can write into it at once.
/// </summary>
public sealed class AppPaths : IAppPaths
{
    private const string USER_DATA_FOLDER_NAME = "Snippets";
    private const string DATABASE_FILE_NAME = "Snippets.db";
    private const string BACKUP_FOLDER_NAME = "Backup";
    private const string SETTINGS_FOLDER_NAME = "Distributors";
    /// <summary>
    /// The backslash is swapped for the platform separator in GetUserDataSubfolder, so this names
    /// two nested folders.
    /// </summary>
    private const string REDIST_JAVASCRIPT_FOLDER_NAME = "Redist\\JavaScript";
    private const string REDIST_CSHARP_FOLDER_NAME = "Redist\\CSharp";

    public static string GetUserDataFolder()
    {
        // CreateDirectory returns the existing folder without error, so each call may repeat it at
        // little cost.
        return Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), USER_DATA_FOLDER_NAME)).FullName;
    }

    public string GetUserDataDatabaseFilePath()
    {
        // Only the folder is created here; the database file itself may not exist yet.
        return Path.Combine(GetUserDataFolder(), DATABASE_FILE_NAME);
    }

    public string GetUserDataDatabaseBackupFolder()
    {
        return GetUserDataSubfolder(BACKUP_FOLDER_NAME);
    }

    public string GetSettingsFolder()
    {
        return GetUserDataSubfolder(SETTINGS_FOLDER_NAME);
    }

    public string GetUserRedistJavaScriptFolder()
    {
        return GetUserDataSubfolder(REDIST_JAVASCRIPT_FOLDER_NAME);
    }

    public string GetUserRedistCSharpFolder()
    {
        return GetUserDataSubfolder(REDIST_CSHARP_FOLDER_NAME);
    }

    public string GetDefaultProgramFolder()
    {
        // The folder of this assembly's file, not the process's working directory.
        return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
    }

    private static string GetUserDataSubfolder(string name)
    {
        // Every subfolder also recreates the user data folder first, so it works even when that
        // folder was deleted meanwhile.
        return Directory.CreateDirectory(Path.Combine(GetUserDataFolder(), name.Replace('\\', Path.DirectorySeparatorChar))).FullName;
    }
}
