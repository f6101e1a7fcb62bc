using System;
using System.IO;
using System.Threading.Tasks;

/// <summary>
/// Represents an action that creates a backup of the user's data database.
/// </summary>
internal sealed class DatabaseBackup
{
	/// <summary>
	/// Creates a new instance of the action.
	/// </summary>
	/// <param name="pUserDataDatabaseFileProvider">Provides access to user data database file.</param>
	public DatabaseBackup(IAppPaths pUserDataDatabaseFileProvider)
	{
		_UserDataDatabaseFileProvider = pUserDataDatabaseFileProvider;
	}

	/// <summary>
	/// Executes the operation.
	/// </summary>
	public void BackupDatabase()
	{
		try
		{
			var backupFolder = _UserDataDatabaseFileProvider.GetUserDataDatabaseBackupFolder();
			var userDataDbPath = _UserDataDatabaseFileProvider.GetUserDataDatabaseFilePath();
			// One file per day, named by date, so a second start on the same day keeps the first
			// copy of that day.
			var todayBackupFilePath = Path.Combine(backupFolder, FormatBackupName(DateTime.Today));

			// Check if a copy haven't been created yet
			if (!File.Exists(todayBackupFilePath))
			{
				// ... make a clear copy of the database
				if (File.Exists(userDataDbPath))
				{
					File.Copy(userDataDbPath, todayBackupFilePath);
				}
			}

			// Clean the backups in a separate thread
			Task.Factory.StartNew(CleanBackups, backupFolder);
		}
		catch (Exception exception)
		{
			// A failed backup never stops startup.
			Logger.Log("Failed to create user data database backup.", exception);
		}
	}

	/// <summary>
	/// Keeps only the reasonable count of backup file (others are deteted).
	/// </summary>
	/// <param name="backupDirPathParameter">Directory with the backups.</param>
	private static void CleanBackups(object backupDirPathParameter)
	{
		try
		{
			var backupDirPath = backupDirPathParameter as string;
			// Names are yyyy-MM-dd.db, so plain string order matches date order. With today
			// 2024-01-20, files sorting before 2024-01-10.db are deleted, keeping eleven days
			// counting today.
			var fileNameToKeep = FormatBackupName(DateTime.Today - TimeSpan.FromDays(10)); // Keep backups for 10 days

			var files = new System.Collections.Generic.List<string>(Directory.GetFiles(backupDirPath));
			foreach (var file in files)
			{
				// Every file in the directory is compared by name, so files with other names can
				// also be deleted if they sort lower.
				if (String.Compare(Path.GetFileName(file), fileNameToKeep) < 0)
				{
					File.Delete(file);
				}
			}
		}
		catch (Exception exception)
		{
			Logger.Log("Failed to clean the backups", exception);
		}
	}

	public static string FormatBackupName(DateTime date)
	{
		return String.Format("{0}.db", date.ToString("yyyy-MM-dd"));
	}

	private readonly IAppPaths _UserDataDatabaseFileProvider;
}
