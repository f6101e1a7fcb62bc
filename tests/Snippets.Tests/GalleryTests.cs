/*
 * These tests cover the add-in gallery against a local Server. OnlineDistributorLoader reads the
 * published list and sorts each entry into available or updated by comparing it with the catalog's
 * mounted add-ins. The install operation downloads an entry and mounts it, and LocalInstallation
 * does the same from a package file. The static constructor registers test services once so
 * SettingsStore can be resolved, and each test points SyncServerAddress at its own server. Run
 * drives an operation and collects its progress and end.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using Snippets.Distributing.Updates;
using SyncServer;
using Xunit;

/// <summary>
/// The online gallery and add-in installs (from the gallery and from a package file), against the
/// local server (stubs/SyncServer). The path reaches settings and AppInfo through ServiceLocator
/// and the operation host.
/// </summary>
public class GalleryTests
{
    static GalleryTests()
    {
        TestServices.Register();
    }

    [Fact]
    public void TheGalleryListIsReadFromTheServerAndANewerVersionIsAnUpdate()
    {
        using (var server = new Server())
        {
            // The published 9.0 is newer than the mounted 1.2, so TestDistributor counts as an
            // update. "Other" is not mounted, so it is only available.
            server.PublishAddIn("TestDistributor", "9.0.0.0", "Test Distributor", Server.Zip(TestAddIn.Source));
            server.PublishAddIn("Other", "1.0.0.0", "Other", Server.Zip(TestAddIn.Source));
            ServiceLocator.Resolve<SettingsStore>().SyncServerAddress = server.Address.ToString();
            string folder = new TempAppPaths().GetSettingsFolder();
            var catalog = new DistributorCatalog(folder);
            catalog.Mount(TestAddIn.CopyTo(folder));
            var loader = new OnlineDistributorLoader(new Mounted(catalog));

            loader.Start();

            // The loader fills its lists in the background. A total of 2 means both entries have
            // been sorted.
            Assert.True(SpinWait.SpinUntil(() => loader.AvailableDistributors.Count + loader.UpdatedDistributors.Count == 2, 10000));
            Assert.Equal(new Version(9, 0, 0, 0), loader.UpdatedDistributors.Single(d => d.DistributorId == "TestDistributor").Version);
            Assert.Equal("Other", loader.AvailableDistributors.Single().DistributorId);
            loader.Stop();
            catalog.UnmountAll();
        }
    }

    [Fact]
    public void AnInstallFromTheGalleryPlacesTheAddInWhereTheCatalogMountsItReportingItsStepsInOrder()
    {
        using (var server = new Server())
        {
            server.PublishAddIn("TestDistributor", "1.2.0.0", "Test Distributor", Server.Zip(TestAddIn.Source));
            ServiceLocator.Resolve<SettingsStore>().SyncServerAddress = server.Address.ToString();
            string folder = new TempAppPaths().GetSettingsFolder();
            var catalog = new DistributorCatalog(folder);
            var loader = new OnlineDistributorLoader(new Mounted(catalog));
            loader.Start();
            // With nothing mounted, the single published entry can only land in
            // AvailableDistributors.
            Assert.True(SpinWait.SpinUntil(() => loader.AvailableDistributors.Count == 1, 10000));
            loader.Stop();

            // What the online add-in's Install button (CheckUpdatesCommand, WPF-bound) runs through
            // SnippetManager.CreateOnlineUpdate: the operation for the gallery's entry of that id.
            OnlineDistributor entry = loader.AvailableDistributors.Single(d => d.DistributorId == "TestDistributor");
            var settings = new SettingsFileStore(folder);
            var operation = new OnlineDistributorOperation(catalog, new OperationHost(catalog, settings, new StorageFileStore(folder)), settings, new LockedKeySet(), folder, entry);

            // StartInstall returns before the work is done. Run waits for the completed listener.
            List<object> events = Run(operation, operation.StartInstall);

            // 4 steps of 25 each: the overall progress only grows from 0 to 100, then the end (null: success).
            var progress = events.Take(events.Count - 1).Cast<double>().ToArray();
            // Comparing with a sorted copy asserts the progress never decreases.
            Assert.Equal(progress.OrderBy(p => p), progress);
            Assert.Equal(new[] { 0d, 100d }, new[] { progress.First(), progress.Last() });
            // The error is appended to "end:", so a bare "end:" means the error was null, which is
            // success.
            Assert.Equal("end:", events.Last());
            // Owner is the model the install mounted from the settings folder, and it is now the
            // catalog's only import.
            Assert.Equal(Path.Combine(folder, "TestDistributor.dll"), operation.Owner.AssemblyPath);
            Assert.Same(operation.Owner, catalog.Imports.Single());
            catalog.UnmountAll();
        }
    }

    [Fact]
    public void APackageFileIsInstalledIntoTheSettingsFolder()
    {
        // The package sits under a different temporary root from the settings folder, so the
        // install has to place the add-in there itself.
        string package = Path.Combine(new TempAppPaths().Root, "TestDistributor.zip");
        File.WriteAllBytes(package, Server.Zip(TestAddIn.Source));
        string folder = new TempAppPaths().GetSettingsFolder();
        var catalog = new DistributorCatalog(folder);
        var settings = new SettingsFileStore(folder);
        var installation = new LocalInstallation(catalog, new OperationHost(catalog, settings, new StorageFileStore(folder)), settings, new LockedKeySet(), folder, package);

        // The package suffix is a hidden string: the program does not offer this file for install,
        // so the test starts the installation itself. The progress the window averages
        // (DistributorLocalInstallationViewModel, WPF-bound) stays within 0 to 100 from the start.
        Assert.False(DistributorOperations.IsDistributorFile(package));
        // Progress reads 0 before Begin.
        Assert.Equal(0d, installation.OverallProgress);
        List<object> events = Run(installation, installation.Begin);
        Assert.Equal("end:", events.Last());
        Assert.All(events.OfType<double>(), p => Assert.InRange(p, 0d, 100d));

        Assert.Equal("Test Distributor", installation.TitleString());
        Assert.Equal(Path.Combine(folder, "TestDistributor.dll"), catalog.Imports.Single().AssemblyPath);
        catalog.UnmountAll();
    }

    /// <summary>
    /// Progress is recorded as a double and the end as one "end:" string, under a lock because
    /// listeners may fire from worker threads. The run fails if the end does not come within 10
    /// seconds.
    /// </summary>
    private static List<object> Run(InstallStepBase operation, Action start)
    {
        var events = new List<object>();
        var ended = new ManualResetEventSlim();
        operation.AddProgressListener(() => { lock (events) events.Add(operation.OverallProgress); });
        operation.AddCompletedListener((o, error) => { lock (events) events.Add("end:" + error); ended.Set(); });
        start();
        Assert.True(ended.Wait(10000));
        return events;
    }

    /// <summary>
    /// A minimal ISnippetManager that exposes the catalog's imports, so the loader can see which
    /// add-ins are installed and at what version.
    /// </summary>
    private sealed class Mounted : ISnippetManager
    {
        private readonly DistributorCatalog catalog;

        public Mounted(DistributorCatalog catalog)
        {
            this.catalog = catalog;
        }

        public ReadOnlyObservableCollection<DistributorModel> Distributors { get { return catalog.Imports; } }
    }
}
