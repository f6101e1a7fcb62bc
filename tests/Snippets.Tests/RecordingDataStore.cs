using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A data store that holds no rows and keeps every statement it is given, for the settings tests
/// (SettingsStore2 resolves its IDataStore through ServiceLocator).
/// </summary>
sealed class RecordingDataStore : IDataStore
{
    public readonly List<string> Statements = new List<string>();

    public void Run() { }
    public void CompactDatabase() { }
    public IEnumerable<TEntity> QueryCommand<TEntity>(string command) { return Enumerable.Empty<TEntity>(); }
    public void ExecuteCommands(params string[] commands) { lock (Statements) Statements.AddRange(commands); }
    public void ExecuteCommands(params ApiCall[] scripts) { lock (Statements) Statements.AddRange(scripts.Select(s => s.GetMethodName())); }
    public void Dispose() { }
}
