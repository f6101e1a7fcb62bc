/*
 * Checks the files of one mounted test add-in in a temporary settings folder: the enabled flag and
 * a storage pair, written through separate stores, must both be read back, and a store asked by
 * two threads at once for the same add-in's storage must hand both the same object.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Snippets.Distributing.StorageFiles;
using Xunit;

public class DistributorFilesTests
{
    [Fact]
    public void SettingsAndStorageOfOneAddInSurviveEachOthersWrites()
    {
        string folder = new TempAppPaths().GetSettingsFolder();
        var catalog = new DistributorCatalog(folder);
        DistributorModel model = catalog.Mount(TestAddIn.CopyTo(folder));

        // Both stores get the settings folder, as SnippetManager gives it to them.
        new SettingsFileStore(folder).SetEnabled(model, true);
        new StorageFileStore(folder).SetDistributorStorage(model, new DistributorStorage {Pairs = new[] {new StoragePair(new KeyValuePair<string, string>("k", "v"))}});

        bool enabled = false;
        string stored = null;
        // Polls up to 100 × 50 ms, 5 s, building fresh stores on each pass so the values come from
        // the files and not from the instances that wrote them.
        for (int i = 0; i < 100 && !(enabled && stored == "v"); i++)
        {
            Thread.Sleep(50);
            var settings = new SettingsFileStore(folder);
            settings.LoadAll();
            var storage = new StorageFileStore(folder);
            storage.LoadAll();
            enabled = settings.IsEnabled(model);
            stored = storage.GetDistributorStorage(model).Pairs.Select(p => p.Value).FirstOrDefault();
        }
        Assert.True(enabled);
        Assert.Equal("v", stored);
        catalog.UnmountAll();
    }

    [Fact]
    public void TwoThreadsGetTheSameStorageOfAnAddIn()
    {
        string folder = new TempAppPaths().GetSettingsFolder();
        var catalog = new DistributorCatalog(folder);
        DistributorModel model = catalog.Mount(TestAddIn.CopyTo(folder));

        for (int round = 0; round < 2000; round++)
        {
            var store = new StorageFileStore(folder);
            DistributorStorage other = null;
            // The barrier releases both threads together, so the two first requests on this fresh
            // store overlap; 2000 rounds make such an overlap likely.
            var start = new Barrier(2);
            var thread = new Thread(() => { start.SignalAndWait(); other = store.GetDistributorStorage(model); });
            thread.Start();
            start.SignalAndWait();
            DistributorStorage mine = store.GetDistributorStorage(model);
            thread.Join();
            Assert.Same(mine, other);
        }
        catalog.UnmountAll();
    }
}
