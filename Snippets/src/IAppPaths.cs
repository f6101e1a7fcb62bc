/// <summary>
/// Folders and files of the program and of the user's data.
/// </summary>
public interface IAppPaths
{
    string GetUserDataDatabaseFilePath();

    /// <summary>
    /// The folder that holds the daily copies of the database.
    /// </summary>
    string GetUserDataDatabaseBackupFolder();

    string GetSettingsFolder();

    string GetUserRedistJavaScriptFolder();

    string GetUserRedistCSharpFolder();

    string GetDefaultProgramFolder();
}
