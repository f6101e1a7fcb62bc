using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using System.IO;
using Snippets.Database.SnippetsDatabase;
using Snippets.Storage.SyncQueue;
using Snippets.Sync.DataContracts;
using Xunit;

/// <summary>
/// The user database at start (DatabaseInstaller over SqliteDatabase, as App registers it).
/// </summary>
public class DatabaseTests
{
    static DatabaseTests()
    {
        TestServices.Register();
        // The test user database (TestDataStore) stays open; the installer works on a file of its own.
        ((TempAppPaths) ServiceLocator.Resolve<IAppPaths>()).DatabaseName = "Installer.db";
    }

    [Fact]
    public void AnUnreadableDatabaseIsBackedUpAndReplacedByAFreshInstallWhichStopsAtTheHiddenTemplateName()
    {
        var paths = ServiceLocator.Resolve<IAppPaths>();
        File.WriteAllText(paths.GetUserDataDatabaseFilePath(), "not a database");

        // The version query is hidden, so the stored version cannot be read: the file is taken for
        // an unfinished install, deleted and installed again from the template, whose resource name
        // is hidden too.
        var failure = Assert.Throws<InstallationException>(() => new DatabaseInstaller().Run());

        Assert.Equal(StringTable.Get(-644049030), failure.Message);
        Assert.False(File.Exists(paths.GetUserDataDatabaseFilePath()));
        string backup = Path.Combine(paths.GetUserDataDatabaseBackupFolder(), DatabaseBackup.FormatBackupName(DateTime.Today));
        Assert.Equal("not a database", File.ReadAllText(backup));
    }

    [Fact]
    public void ABatchIsWrittenWhollyOrNotAtAll()
    {
        var database = new SqliteDatabase();
        database.Open();
        try
        {
            database.ExecuteScripts(new[] { "CREATE TABLE Batch (Value INTEGER)" });

            Assert.Throws<SQLiteException>(() => database.ExecuteStatements(new[]
            {
                new ApiCall("INSERT INTO Batch (Value) VALUES (@Value)", new { Value = 1 }),
                new ApiCall("INSERT INTO Missing (Value) VALUES (@Value)", new { Value = 2 })
            }));
            Assert.Empty(database.Query<long>("SELECT Value FROM Batch"));

            database.ExecuteStatements(new[] { new ApiCall("INSERT INTO Batch (Value) VALUES (@Value)", new { Value = 3 }) });
            Assert.Equal(new long[] { 3 }, database.Query<long>("SELECT Value FROM Batch"));
        }
        finally
        {
            database.Close();
            File.Delete(ServiceLocator.Resolve<IAppPaths>().GetUserDataDatabaseFilePath());
        }
    }

    [Fact]
    public void TheUpgradeTo060RewritesQueuedKeysAndMarksTheOldSnippetDeleted()
    {
        const string OldKey = "I_060", MappedKey = "T_cd9260ad-f3f3-4264-9438-bedb3a137ee0";
        var data = ServiceLocator.Resolve<IDataStore>();
        // A database from before 0.6: snippets have Deleted and NameHash, and an old-style snippet
        // shares its name with one whose key the upgrade maps.
        data.ExecuteCommands("ALTER TABLE Snippets ADD COLUMN Deleted INTEGER NOT NULL DEFAULT 0", "ALTER TABLE Snippets ADD COLUMN NameHash INTEGER");
        const string Insert = "INSERT INTO Snippets (Key, Name, DateAdded_Utc, DateModified_Utc) VALUES (@Key, 'Upgraded', @Now, @Now)";
        data.ExecuteCommands(new ApiCall(Insert, new { Key = OldKey, DateTime.Now }), new ApiCall(Insert, new { Key = "T_f7ef6b71-d8ec-405f-952b-56ceda4a91b2", DateTime.Now }));
        string snippetKey = Guid.NewGuid().ToString("N");
        ServiceLocator.Resolve<SyncTransport>().Enqueue(
            new SyncQueueItem(OldKey, ItemKind.Label, QueueOperation.Delete, null),
            new SyncQueueItem(snippetKey, ItemKind.Snippet, QueueOperation.Create,
                SyncChangeSerializer.SerializeChanges(new SnippetContract { Key = snippetKey, Name = "it's <new>", HighlightKey = OldKey })));

        new Version060Migration().Apply();

        var queued = data.QueryCommand<SyncQueueItem>(UpdateCommands.GetAllSyncQueueItems).ToList();
        Assert.Single(queued, item => item.ObjectType == ItemKind.Label && item.ObjectKey == MappedKey);
        var snippet = (SnippetContract) SyncChangeSerializer.DeserializeChanges(queued.Single(item => item.ObjectKey == snippetKey).Data);
        Assert.Equal(MappedKey, snippet.HighlightKey);
        Assert.Equal("it's <new>", snippet.Name);
        Assert.Equal(new KeyValuePair<string, string>(OldKey, "-1"), Assert.Single(data.QueryCommand<KeyValuePair<string, string>>("SELECT Key, NameHash FROM Snippets WHERE Deleted = 1")));
        data.ExecuteCommands(new ApiCall("DELETE FROM SyncQueue WHERE ObjectKey = @MappedKey OR ObjectKey = @snippetKey", new { MappedKey, snippetKey }));
    }
}
