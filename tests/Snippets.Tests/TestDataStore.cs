using System;
using System.Collections.Generic;
using System.Data.SQLite;

/// <summary>
/// The user database for tests: a fresh SQLite file, opened by the program's SqliteDatabase, with the
/// tables LinkStore and the sync queue read and write, and the highlights the demo data names.
/// Every statement is kept in Statements. The settings are read and written with statements the
/// program hides: a query that SQLite cannot parse gives no rows, and a plain batch that it cannot
/// parse is rolled back and dropped.
/// </summary>
sealed class TestDataStore : IDataStore
{
    static readonly string[] Schema =
    {
        "CREATE TABLE Highlights (Key TEXT PRIMARY KEY, Name TEXT, Config TEXT, IsDefault BOOLEAN NOT NULL DEFAULT 0, IsHidden BOOLEAN NOT NULL DEFAULT 0)",
        "CREATE TABLE Licenses (Key TEXT PRIMARY KEY, Name TEXT, Text TEXT)",
        "CREATE TABLE Labels (Key TEXT PRIMARY KEY, Name TEXT)",
        "CREATE TABLE SidebarItems (Key TEXT PRIMARY KEY, ParentKey TEXT NULL, \"Index\" INTEGER NOT NULL DEFAULT 0, Name TEXT, Type_Int INTEGER NOT NULL DEFAULT 0, IsExpanded BOOLEAN NOT NULL DEFAULT 0, SmartGroupFilter TEXT)",
        "CREATE TABLE Snippets (Key TEXT PRIMARY KEY, Name TEXT, Comment TEXT, Author TEXT, SourceCode TEXT, DateAdded_Utc DATETIME NOT NULL, DateModified_Utc DATETIME NOT NULL, DateLastUsed_Utc DATETIME NULL, DateRemoved_Utc DATETIME NULL, ExpanderTrigger TEXT, ExpandExecOutput BOOLEAN NOT NULL DEFAULT 0, ExportFileName TEXT, IsLocked BOOLEAN NOT NULL DEFAULT 0, IsStarred BOOLEAN NOT NULL DEFAULT 0, RelatedUrl TEXT, CopyWithLicense BOOLEAN NOT NULL DEFAULT 0, HighlightKey TEXT NULL REFERENCES Highlights(Key), LicenseKey TEXT NULL REFERENCES Licenses(Key))",
        "CREATE TABLE SnippetSidebarItems (SnippetKey TEXT NOT NULL REFERENCES Snippets(Key), SidebarItemKey TEXT NOT NULL REFERENCES SidebarItems(Key), PRIMARY KEY (SnippetKey, SidebarItemKey))",
        "CREATE TABLE SnippetLabels (SnippetKey TEXT NOT NULL REFERENCES Snippets(Key), LabelKey TEXT NOT NULL REFERENCES Labels(Key), PRIMARY KEY (SnippetKey, LabelKey))",
        "CREATE TABLE SyncQueue (ID INTEGER PRIMARY KEY AUTOINCREMENT, ObjectKey TEXT, ObjectType_Int INTEGER, Action_Int INTEGER, Timestamp_Utc DATETIME, Data TEXT)",
        "INSERT INTO Highlights (Key, Name, IsDefault) VALUES ('c#', 'C#', 0), ('javascript', 'JavaScript', 0), ('sql', 'SQL', 0), ('text', 'Text', 1)"
    };

    public readonly List<string> Statements = new List<string>();

    readonly SqliteDatabase _database = new SqliteDatabase();

    public TestDataStore()
    {
        _database.Open();
        ExecuteCommands(Schema);
    }

    public void Run() { }

    public void ImportDemoData() { throw new NotSupportedException(); }

    public IEnumerable<TEntity> QueryCommand<TEntity>(string command)
    {
        lock (Statements)
        {
            try
            {
                return _database.Query<TEntity>(command);
            }
            catch (SQLiteException e) when (e.ResultCode == SQLiteErrorCode.Error)
            {
                return new TEntity[0];
            }
        }
    }

    public void ExecuteCommands(params string[] commands)
    {
        lock (Statements)
        {
            Statements.AddRange(commands);
            try
            {
                _database.ExecuteScripts(commands);
            }
            catch (SQLiteException e) when (e.ResultCode == SQLiteErrorCode.Error)
            {
            }
        }
    }

    public void ExecuteCommands(params ApiCall[] scripts)
    {
        lock (Statements)
        {
            foreach (var script in scripts)
                Statements.Add(script.GetMethodName());
            _database.ExecuteStatements(scripts);
        }
    }

    public void Dispose()
    {
        _database.Close();
    }
}
