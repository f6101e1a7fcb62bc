/*
 * These tests check how DistributorCatalog loads add-ins and how work reaches them. The catalog
 * loads the test add-in from a temporary settings folder into an AppDomain of its own. TaskQueue
 * carries calls into that domain, and PreferenceSync brings back what the add-in saves. Failures
 * come back through the queue's message handler. Each test that mounts the add-in ends with
 * UnmountAll, so its domain is unloaded before the next test. The last test runs TaskQueue alone,
 * without an add-in, to check calls queued while its worker is ending.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Snippets.Distributing;
using Xunit;

public class DistributorHostingTests
{
    [Fact]
    public void AnAddInIsMountedInItsOwnAppDomainAndUnloadedWithTheCatalog()
    {
        string folder = new TempAppPaths().GetSettingsFolder();
        string file = TestAddIn.CopyTo(folder);
        var catalog = new DistributorCatalog(folder);

        // The mount pattern is a hidden string: a remount of the folder stops there and finds nothing.
        catalog.Remount();
        Assert.Empty(catalog.Imports);

        DistributorModel model = catalog.Mount(file);
        Assert.Equal("TestDistributor", model.DistributorId);
        Assert.Equal(new Version(1, 2, 0, 0), model.Version);
        Assert.Equal("Test Distributor", model.DisplayName);
        Assert.Same(model, catalog.Imports.Single());
        // A domain id that differs from the test's own shows the add-in runs in a separate domain,
        // and the next assertion shows its assembly never loads into the test domain.
        Assert.NotEqual(AppDomain.CurrentDomain.Id, model.AppDomain.Id);
        Assert.DoesNotContain(AppDomain.CurrentDomain.GetAssemblies(), a => a.GetName().Name == "TestDistributor");

        catalog.UnmountAll();
        Assert.Empty(catalog.Imports);
        // Once the domain is unloaded, FriendlyName throws. The next line shows the model still
        // answers DistributorId after that.
        Assert.Throws<AppDomainUnloadedException>(() => model.AppDomain.FriendlyName);
        Assert.Equal("TestDistributor", model.DistributorId);
    }

    [Fact]
    public void AFileThatIsNoAddInIsNotMounted()
    {
        string folder = new TempAppPaths().GetSettingsFolder();
        string file = Path.Combine(folder, "NotAnAddIn.dll");
        File.WriteAllText(file, "not an assembly");

        var catalog = new DistributorCatalog(folder);

        // A file that is not an assembly makes Mount return null rather than throw, and the file
        // does not appear in Imports.
        Assert.Null(catalog.Mount(file));
        Assert.Empty(catalog.Imports);
    }

    [Fact]
    public void AQueuedSnippetReachesTheAddInAndWhatItSavesComesBack()
    {
        string folder = new TempAppPaths().GetSettingsFolder();
        var catalog = new DistributorCatalog(folder);
        DistributorModel model = catalog.Mount(TestAddIn.CopyTo(folder));
        var sync = new PreferenceSync(catalog);
        var saved = new BlockingCollection<Tuple<DistributorModel, Dictionary<string, string>>>();
        // BlockingCollection lets the test wait up to 10 seconds for the handler, which may run on
        // another thread, without polling.
        sync.AddStorageChangedHandler((d, values) => saved.Add(Tuple.Create(d, values)));
        sync.Start();

        // The save is expected to carry the snippet name under "updated" and the add-in's domain
        // name under "domain". That shows the call really ran inside the add-in's domain.
        new TaskQueue(model).Enqueue(new WorkItem(() => model.Host.SnippetUpdated(new DistributedSnippet {Name = "first"})));

        Tuple<DistributorModel, Dictionary<string, string>> report;
        Assert.True(saved.TryTake(out report, 10000));
        Assert.Same(model, report.Item1);
        Assert.Equal("first", report.Item2["updated"]);
        Assert.Equal(model.AppDomain.FriendlyName, report.Item2["domain"]);
        catalog.UnmountAll();
    }

    [Fact]
    public void AFailedCallIsReportedAndACriticalOneStopsTheQueue()
    {
        string folder = new TempAppPaths().GetSettingsFolder();
        var catalog = new DistributorCatalog(folder);
        DistributorModel model = catalog.Mount(TestAddIn.CopyTo(folder));
        var queue = new TaskQueue(model);
        var messages = new BlockingCollection<Tuple<string, bool>>();
        var finished = new ManualResetEventSlim();
        queue.AddMessageHandler((d, message, isError) => messages.Add(Tuple.Create(message, isError)));
        queue.AddFinishedHandler(d => finished.Set());
        bool ranAfterCritical = false;

        // The same failure is reported with isError true from a WorkItem and false from a
        // ProductWorkItem. "critical" ends the queue, so the fourth item never runs and the
        // finished handler fires.
        queue.Enqueue(new WorkItem(() => model.Host.SnippetUpdated(new DistributedSnippet {Name = "fail"})));
        queue.Enqueue(new ProductWorkItem(() => model.Host.SnippetUpdated(new DistributedSnippet {Name = "fail"})));
        queue.Enqueue(new WorkItem(() => model.Host.SnippetUpdated(new DistributedSnippet {Name = "critical"})));
        queue.Enqueue(new WorkItem(() => ranAfterCritical = true));

        Assert.True(finished.Wait(10000));
        // Take(3) reads the first three reports in the order they were queued. All three are
        // already present, because the finished event came after them.
        Assert.Equal(new[] {Tuple.Create("fail", true), Tuple.Create("fail", false), Tuple.Create("critical", true)}, messages.Take(3).ToArray());
        Assert.False(ranAfterCritical);
        catalog.UnmountAll();
    }

    [Fact]
    public void ACallQueuedAsTheWorkerEndsIsDelivered()
    {
        // A null model is enough here, since these items never call into an add-in.
        var queue = new TaskQueue(null);
        int started = 0, delivered = 0;
        var time = System.Diagnostics.Stopwatch.StartNew();
        // The first call says it runs, then ends a little later: the second is queued as the
        // worker ends, at a moment that moves from round to round.
        for (int i = 1; i <= 20000; i++)
        {
            // spin = i % 64 varies how long the first item runs, for example 1 spin in round 65
            // and 0 in round 64. This moves the moment the worker ends relative to the second
            // Enqueue.
            int round = i, spin = i % 64;
            queue.Enqueue(new WorkItem(() => { Volatile.Write(ref started, round); Thread.SpinWait(spin); }));
            while (Volatile.Read(ref started) < round) Assert.True(time.ElapsedMilliseconds < 60000);
            // The second item is queued only after the first has started, and each round waits for
            // it to be delivered. Every wait shares one 60-second budget.
            queue.Enqueue(new WorkItem(() => Interlocked.Increment(ref delivered)));
            while (Volatile.Read(ref delivered) < round) Assert.True(time.ElapsedMilliseconds < 60000, "call " + round);
        }
    }
}
