using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text.RegularExpressions;
using Dapper;

/// <summary>
/// Represents a database connection.
/// </summary>
internal sealed class SqliteDatabase
{
	/// <summary>
	/// Creates a new instance of the database connection.
	/// </summary>
	public SqliteDatabase()
	{
		_SyncLock = new Object();
	}

	/// <summary>
	/// Establishes a connection to database.
	/// </summary>
	public void Open()
	{
		var userDataDatabase = ServiceLocator.Resolve<IAppPaths>();

		// Foreign Keys=True turns on SQLite foreign key enforcement, which is off by default, for
		// this connection.
		string connectionString = String.Format("Data Source={0};Foreign Keys=True;", userDataDatabase.GetUserDataDatabaseFilePath());
		_UserDataDatabaseConnection = new SQLiteConnection(connectionString);
		try
		{
			_UserDataDatabaseConnection.Open();
		}
		catch (SQLiteException exception)
		{
			throw new Snippets.Database.ADOException(exception.Message, exception);
		}
	}

	/// <summary>
	/// Executes the query on the connection that stays open for the lifetime of the application.
	/// </summary>
	/// <typeparam name="TEntity">The entity type to return.</typeparam>
	/// <param name="command"></param>
	public IEnumerable<TEntity> Query<TEntity>(string command)
	{
		try
		{
			// A two-column row fills Key and Value in column order, whatever the columns are named.
			if (typeof(TEntity) == typeof(KeyValuePair<string, string>))
				return (IEnumerable<TEntity>) _UserDataDatabaseConnection.Query(command).Cast<IDictionary<string, object>>()
					.Select(row => row.Values.Select(value => value == null ? null : value.ToString()).ToArray())
					.Select(values => new KeyValuePair<string, string>(values[0], values[1]))
					.ToList();

			// Dapper buffers the results by default, so the rows are read before returning. This
			// call does not take the lock.
			return _UserDataDatabaseConnection.Query<TEntity>(command);
		}
		catch (Exception ex)
		{
			LogError(ex);
			throw;
		}
	}

	/// <summary>
	/// Executes the specified command in a single transaction.
	/// </summary>
	/// <param name="commands"></param>
	public void ExecuteScripts(string[] commands)
	{
		// The lock keeps multi-statement writes from interleaving on the one shared connection.
		lock (_SyncLock)
		{
			using (var transaction = _UserDataDatabaseConnection.BeginTransaction())
			{
				try
				{
					foreach (var command in commands)
					{
						SqlMapper.Execute(_UserDataDatabaseConnection, command, null, transaction, null, null);
					}
					transaction.Commit();
				}
				catch (Exception exception)
				{
					LogError(exception);
					// Rolling back makes the whole batch all or nothing; the exception is then
					// rethrown to the caller.
					transaction.Rollback();
					throw;
				}
			}
		}
	}

	/// <summary>
	/// Executes the specified command in a single transaction.
	/// </summary>
	/// <param name="scripts"></param>
	public void ExecuteStatements(ApiCall[] scripts)
	{
		lock (_SyncLock)
		{
			using (var transaction = _UserDataDatabaseConnection.BeginTransaction())
			{
				try
				{
					foreach (var command in scripts)
					{
						// Each call supplies the SQL text and its parameter object for Dapper. A $member$
						// placeholder, quoted or not, is bound as the parameter of that member.
						var sql = Regex.Replace(command.GetMethodName(), @"'\$(\w+)\$'|\$(\w+)\$", "@$1$2");
						SqlMapper.Execute(_UserDataDatabaseConnection, sql, command.GetArgument(), transaction, null, null);
					}
					transaction.Commit();
				}
				catch (Exception exception)
				{
					LogError(exception);
					transaction.Rollback();
					throw;
				}
			}
		}
	}

	/// <summary>
	/// Logs the error.
	/// </summary>
	/// <param name="exception"></param>
	private void LogError(Exception exception)
	{
		Logger.Log("Fatal error while accessing the database", exception);
	}

	/// <summary>
	/// Closes the connection.
	/// </summary>
	public void Close()
	{
		// Safe to call more than once; after closing, the field is null and a later call does
		// nothing.
		if (_UserDataDatabaseConnection != null && _UserDataDatabaseConnection.State == ConnectionState.Open)
		{
			_UserDataDatabaseConnection.Close();
			_UserDataDatabaseConnection.Dispose();
			_UserDataDatabaseConnection = null;
		}
	}

	private readonly Object _SyncLock;

	private SQLiteConnection _UserDataDatabaseConnection;
}
