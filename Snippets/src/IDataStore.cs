using System;
using System.Collections.Generic;

/// <summary>
/// The user database: installed or opened at start, then read and written by settings, the sync
/// queue and upgrades.
/// </summary>
internal interface IDataStore : IDisposable
{
	void Run();

	/// <summary>
	/// Imports the demo data into the database.
	/// </summary>
	void ImportDemoData();

	IEnumerable<TEntity> QueryCommand<TEntity>(string command);

	void ExecuteCommands(params string[] commands);

	void ExecuteCommands(params ApiCall[] scripts);
}
