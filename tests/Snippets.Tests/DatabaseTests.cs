using System;
using System.Data.SQLite;
using System.IO;
using Xunit;

/// <summary>
/// The user database at start (DatabaseInstaller over SqliteDatabase, as App registers it).
/// </summary>
public class DatabaseTests
{
    static DatabaseTests()
    {
        TestServices.Register();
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
        string backup = Path.Combine(paths.GetUserDataDatabaseBackupFilePath(), DatabaseBackup.FormatBackupName(DateTime.Today));
        Assert.Equal("not a database", File.ReadAllText(backup));
    }

    [Fact]
    public void ABatchIsWrittenWhollyOrNotAtAll()
    {
        var database = new SqliteDatabase();
        database.Open2();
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
            database.Close2();
            File.Delete(ServiceLocator.Resolve<IAppPaths>().GetUserDataDatabaseFilePath());
        }
    }
}
