/*
 * Prepares the user data database at startup and then serves as the data store over it. Run backs
 * up the file first. An existing database is kept only when its stored version is at least 1 and
 * its creation setting parses as true, and then the update check runs. Otherwise the file is
 * closed, deleted and rebuilt from an embedded resource. The query and command methods and Dispose
 * use the connection that Run opens, so Run must be called first.
 */
using System;
using System.IO;
using System.Linq;

internal sealed class DatabaseInstaller : IDisposable, IDataStore
{
	public DatabaseInstaller()
	{
	}

	public void Run()
	{
		var appPaths = ServiceLocator.Resolve<IAppPaths>();
		// The backup is taken before any check, so a database about to be deleted as outdated
		// still gets a copy; BackupDatabase logs its own failures instead of throwing.
		var backupDb = new DatabaseBackup(appPaths);
		backupDb.BackupDatabase();

		if (File.Exists(appPaths.GetUserDataDatabaseFilePath()))
		{
			_DatabaseConnection = new SqliteDatabase();
			_DatabaseConnection.Open();

			var applicationversion = new AppVersionProvider(_DatabaseConnection);

			if (IsDatabaseVersionActual())
			{
				Logger.Log(StringTable.Get(-644049228), applicationversion.GetVersionText(), appPaths.GetUserDataDatabaseFilePath());
				// UpdateApplicationVersion is passed in as the callback that writes a given
				// version into the settings.
				var updater = new AppUpdater(applicationversion, UpdateApplicationVersion);
				updater.CheckForUpdates();
			}
			else
			{
				Logger.Log(StringTable.Get(-644049308), appPaths.GetUserDataDatabaseFilePath());
				// The connection is closed first so it no longer holds the file that is deleted
				// next.
				_DatabaseConnection.Close();
				DeleteDatabaseFile(appPaths.GetUserDataDatabaseFilePath());

				ExecuteInstall();
			}
		}
		else
		{
			ExecuteInstall();
		}
	}

	private bool IsDatabaseVersionActual()
	{
		// Any SQLiteException from either query, such as a missing table, is swallowed and the
		// database counts as outdated.
		try
		{
			// With no rows, FirstOrDefault on long yields 0, not null, and 0 fails the check below
			// just as a missing value would.
			long? version = _DatabaseConnection.Query<long>(StringTable.Get(-644049375)).FirstOrDefault();

			if (version == null || version.Value < 1)
			{
				return false;
			}

			var created = _DatabaseConnection.Query<string>(String.Format(StringTable.Get(-644048907), SettingKey.Install_DatabaseSuccessfullyCreated)).FirstOrDefault();

			bool createdState;
			// The stored text must parse with Boolean.TryParse: "True" or "true" keeps the
			// database, while "1" or any other text counts as not created.
			if (created == null || (!Boolean.TryParse(created, out createdState)))
			{
				return false;
			}

			return createdState;
		}
		catch (System.Data.SQLite.SQLiteException)
		{
		}
		return false;
	}

	private void ExecuteInstall()
	{
		Logger.Log("Creating database");

		ExtractDatabaseFile();
		_DatabaseConnection = new SqliteDatabase();
		_DatabaseConnection.Open();

		EstablishDatabase();
		Logger.Log(StringTable.Get(-644049080));
	}

	public void ExtractDatabaseFile()
	{
		byte[] userDataDatabaseContents;
		using (var resourceStream = ServiceLocator.Resolve<EmbeddedResources>().GetResourceStream(StringTable.Get(-644049065)))
		{
			if (resourceStream == null)
			{
				throw new InstallationException(StringTable.Get(-644049030));
			}
			userDataDatabaseContents = new byte[resourceStream.Length];

			resourceStream.Read(userDataDatabaseContents, 0, (int)resourceStream.Length);
		}

		// IO and access errors are wrapped in InstallationException carrying their message; other
		// exceptions pass through unchanged.
		try
		{
			// FileMode.Create truncates an existing file or makes a new one, so the resource bytes
			// fully replace whatever is at the path.
			var stream = new FileStream(ServiceLocator.Resolve<IAppPaths>().GetUserDataDatabaseFilePath(), FileMode.Create, FileAccess.Write);
			try
			{
				stream.Write(userDataDatabaseContents, 0, userDataDatabaseContents.Length);
				stream.Flush();
			}
			finally
			{
				stream.Dispose();
			}
		}
		catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
		{
			throw new InstallationException(String.Format(StringTable.Get(-644049123), exception.Message), exception);
		}
	}

	private void EstablishDatabase()
	{
		// Both statements run in one transaction, so the creation flag and the version are written
		// together or rolled back together.
		var scripts = new ApiCall[2];
		scripts[0] = new ApiCall(String.Format(StringTable.Get(-644049097), SettingKey.Install_DatabaseSuccessfullyCreated), null);
		scripts[1] = SetApplicationVersion(ServiceLocator.Resolve<AppInfo>().GetProductVersion());
		_DatabaseConnection.ExecuteStatements(scripts);
	}

	private static ApiCall SetApplicationVersion(Version version)
	{
		return new ApiCall(String.Format(StringTable.Get(-644049671), SettingKey.App_Version, IVersionProvider.FormatVersion(version)), null);
	}

	/// <summary>
	/// Deletes the database file with simple diagnostics.
	/// </summary>
	/// <param name="databaseFilePath">User data database file path.</param>
	private static void DeleteDatabaseFile(string databaseFilePath)
	{
		try
		{
			File.Delete(databaseFilePath);
		}
		catch (SystemException ex)
		{
			// Path and format errors report the path with the cause's message, access errors
			// report only the path, and any other SystemException is rethrown as is.
			if (ex is NotSupportedException || ex is ArgumentException)
			{
				throw new InstallationException(String.Format(StringTable.Get(-644049739), databaseFilePath, ex.Message), ex);
			}

			if (ex is UnauthorizedAccessException)
			{
				throw new InstallationException(String.Format(StringTable.Get(-644049838), databaseFilePath), ex);
			}
			throw;
		}
	}

	public void ImportDemoData()
	{
		var startTimestamp = ScopeState.Enter();
		var updater = ServiceLocator.Resolve<LinkRepository>().CreateUpdater(false);
		try
		{
			var demoDataImporter = new DemoDataImporter(ServiceLocator.Resolve<EmbeddedResources>(), updater);
			demoDataImporter.Import();
		}
		finally
		{
			// Restored even when the import fails.
			ServiceLocator.Resolve<LinkRepository>().ReleaseUpdater(updater);
			ScopeState.Exit(startTimestamp, "DEBUG_FOREIGNKEYS");
		}
	}

	/// <summary>
	/// Executes the query command.
	/// </summary>
	/// <typeparam name="TEntity">The entity to map the query to.</typeparam>
	/// <param name="command">The query command to execute.</param>
	/// <returns>list of the considered entities.</returns>
	public System.Collections.Generic.IEnumerable<TEntity> QueryCommand<TEntity>(string command)
	{
		return _DatabaseConnection.Query<TEntity>(command);
	}

	/// <summary>
	/// Executes the array of non-query commands.
	/// </summary>
	/// <param name="commands">The commands to execute.</param>
	public void ExecuteCommands(params string[] commands)
	{
		_DatabaseConnection.ExecuteScripts(commands);
	}

	/// <summary>
	/// Executes the array of non-query commands that have parameters.
	/// </summary>
	/// <param name="scripts">The scripts to execute.</param>
	public void ExecuteCommands(params ApiCall[] scripts)
	{
		_DatabaseConnection.ExecuteStatements(scripts);
	}

	public void Dispose()
	{
		_DatabaseConnection.Close();
	}

	private void UpdateApplicationVersion(Version version)
	{
		_DatabaseConnection.ExecuteStatements(new ApiCall[] { SetApplicationVersion(version) });
	}

	private SqliteDatabase _DatabaseConnection;
}
