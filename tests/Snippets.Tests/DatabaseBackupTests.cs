/*
 * Checks that backing up the user database copies it at most once per day, keeping the first copy
 * of the day, and removes copies older than ten days.
 */
using System;
using System.IO;
using System.Threading;
using Xunit;

public class DatabaseBackupTests
{
    [Fact]
    public void BackupCopiesTheDatabaseOncePerDayAndDropsCopiesOlderThanTenDays()
    {
        var paths = new TempAppPaths();
        File.WriteAllText(paths.GetUserDataDatabaseFilePath(), "first");
        // A copy eleven days back must be removed, while one exactly ten days back sits on the
        // boundary and must stay.
        string old = Path.Combine(paths.GetUserDataDatabaseBackupFolder(), DatabaseBackup.FormatBackupName(DateTime.Today.AddDays(-11)));
        string kept = Path.Combine(paths.GetUserDataDatabaseBackupFolder(), DatabaseBackup.FormatBackupName(DateTime.Today.AddDays(-10)));
        File.WriteAllText(old, "old");
        File.WriteAllText(kept, "kept");

        new DatabaseBackup(paths).BackupDatabase();
        File.WriteAllText(paths.GetUserDataDatabaseFilePath(), "second");
        new DatabaseBackup(paths).BackupDatabase();

        string today = Path.Combine(paths.GetUserDataDatabaseBackupFolder(), DatabaseBackup.FormatBackupName(DateTime.Today));
        Assert.Equal("first", File.ReadAllText(today));
        // Waits up to 500 × 20 ms, 10 s, so a removal that finishes after BackupDatabase returns
        // still passes.
        for (int i = 0; i < 500 && File.Exists(old); i++) Thread.Sleep(20);
        Assert.False(File.Exists(old));
        Assert.True(File.Exists(kept));
    }
}
