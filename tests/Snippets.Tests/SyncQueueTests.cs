using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Snippets.Storage.Entities.Models;
using Snippets.Storage.SyncQueue;
using Snippets.Sync.DataContracts;
using SyncServer;
using Xunit;

/// <summary>
/// Local edits queued and uploaded, refused uploads retried, the server's data applied, against
/// the local replacement of the service (stubs/SyncServer). The store, the queue and the settings
/// come through ServiceLocator.
/// </summary>
public class SyncQueueTests
{
    static readonly SettingsStore Settings;

    static SyncQueueTests()
    {
        lock (typeof(ServiceLocator))
        {
            TestServices.Register();
            Use<BackgroundWorkerBase, UserInfoSyncWorker>(null);
            Settings = ServiceLocator.Resolve<SettingsStore>();
        }
    }

    [Fact]
    public void AnEditCommittedToTheStoreIsQueuedAndUploadedAndTheQueueEmpties()
    {
        using (var server = new Server { SignedIn = true })
        {
            ISyncApi api = Connect(server);
            var store = ServiceLocator.Resolve<LinkRepository>();
            var queue = ServiceLocator.Resolve<SyncTransport>();
            StorageUpdater ui = store.CreateUpdater(true), sync = store.CreateUpdater(false);
            var builder = new SyncQueueBuilder(sync, queue);
            var worker = new SyncQueueWorker(api, queue);
            builder.Subscribe();
            queue.ItemAdded += worker.Wake;
            worker.Start();
            // A licence has no upload call: it is dropped, not left at the head of the queue.
            queue.Enqueue(new SyncQueueItem("licence", ItemKind.License, QueueOperation.Delete, null));

            string key = Guid.NewGuid().ToString("N");
            var context = ui.BeginTransaction();
            context.Insert(new Label { Key = key, Name = "Work" });
            context.Commit();
            context.SetProperty<Label>(key, "Name", "Home");
            context.Commit();
            // Both edits are queued before the wait: until then the queue can be empty between them.
            builder.Unsubscribe();
            builder.Dispose();

            Wait(() => queue.QueueEmpty && api.GetLabels().Any(label => label.Key == key && label.Name == "Home"));
            worker.Stop();
            queue.ItemAdded -= worker.Wake;
            store.ReleaseUpdater(ui);
            store.ReleaseUpdater(sync);
        }
    }

    [Fact]
    public void AnUploadTheServerRefusesIsRetriedLater()
    {
        using (var server = new Server())
        {
            ISyncApi api = Connect(server);
            var queue = new CountingQueue(ServiceLocator.Resolve<SyncTransport>());
            var worker = new SyncQueueWorker(api, queue);
            string key = Guid.NewGuid().ToString("N");
            queue.Enqueue(new SyncQueueItem(key, ItemKind.Label, QueueOperation.Add,
                SyncChangeSerializer.SerializeChanges(new LabelContract { Key = key, Name = "Later" })));

            // Not signed in: the server answers NotAuthenticated, whose code XmlApiError reads at a
            // hidden XPath; it stops there as an unexpected failure. The item stays and waits the
            // first retry delay (a minute).
            worker.Start();
            Wait(() => queue.Rollbacks > 0);
            Assert.False(queue.QueueEmpty);

            server.SignedIn = true;
            worker.Wake();
            Wait(() => queue.QueueEmpty);
            worker.Stop();
            Assert.Equal("Later", api.GetLabels().Single(label => label.Key == key).Name);
        }
    }

    [Fact]
    public void TheServersDataIsAppliedToTheLocalStoreAtTheFirstSynchronization()
    {
        using (var server = new Server { SignedIn = true })
        {
            ISyncApi api = Connect(server);
            string key = Guid.NewGuid().ToString("N");
            server.Put(Server.KindLabel, new Dictionary<string, string> { { "key", key }, { "name", "From the server" } });
            Settings.SyncIsFirstSynchronizationOccured = false;
            var store = ServiceLocator.Resolve<LinkRepository>();
            var sync = store.CreateUpdater(false);
            var worker = new SyncDownloadWorker(api, sync, ServiceLocator.Resolve<SyncTransport>());

            worker.Start();
            Wait(() => Settings.SyncIsFirstSynchronizationOccured);
            worker.Stop();
            store.ReleaseUpdater(sync);

            Assert.Equal("From the server", store.Find<Label>(key).Name);
            // The change sets after the first portion are asked for with a query whose format is
            // hidden: reading them stops there, and none is applied.
            TimeSpan? delay;
            Assert.Throws<UriFormatException>(() => api.GetChangeSets(null, out delay));
            Assert.Equal(0, Settings.SyncLastProcessedUpdateKey);
        }
    }

    [Fact]
    public void ADownloadedHighlightDeleteMovesItsSnippetsToTheDefaultHighlight()
    {
        var store = ServiceLocator.Resolve<LinkRepository>();
        var sync = store.CreateUpdater(false);
        var highlight = new Highlight { Key = Guid.NewGuid().ToString("N"), Name = "Gone" };
        var snippet = EntityFactory.CreateSnippet(highlight.Key);
        var context = sync.BeginTransaction();
        context.Insert(highlight);
        context.Insert(snippet);
        context.Commit();

        // As SyncDownloadWorker applies a downloaded delete: a handler over the sync updater's unit of work.
        new EntitySyncHandler(context).DeleteHighlight(highlight.Key);
        context.Commit();
        store.ReleaseUpdater(sync);

        var reloaded = new LinkStore();
        reloaded.Load();
        Assert.Null(reloaded.Find<Highlight>(highlight.Key));
        Assert.Equal(reloaded.GetAll<Highlight>().Single(h => h.IsDefault).Key, reloaded.Find<Snippet>(snippet.Key).HighlightKey);
    }

    static ISyncApi Connect(Server server)
    {
        Settings.SyncServerAddress = server.Address.ToString();
        Settings.SyncAccessToken = "oauth_token=t&oauth_token_secret=s";
        var api = new SyncApiClient(ClientSettings.Default);
        api.SetRequestFactory(new SessionTokenProvider(api, new NoUser()));
        return api;
    }

    static void Wait(Func<bool> condition)
    {
        for (int i = 0; i < 200 && !condition(); i++) Thread.Sleep(50);
        Assert.True(condition());
    }

    /// <summary>Registers and prepares a service unless another test class did.</summary>
    static void Use<TInterface, TClass>(Action<TInterface> prepare) where TInterface : class where TClass : class, TInterface, new()
    {
        try
        {
            ServiceLocator.Register<TInterface, TClass>();
        }
        catch (ArgumentException)
        {
            return;
        }
        if (prepare != null) prepare(ServiceLocator.Resolve<TInterface>());
    }

    /// <summary>Nobody at the sign-in page.</summary>
    sealed class NoUser : ServiceBase
    {
        public override string RequestKeyGeneration(string tokenParameter) { return null; }
    }

    /// <summary>The program's queue, counting the leases rolled back.</summary>
    sealed class CountingQueue : SyncTransport
    {
        readonly SyncTransport _queue;
        public int Rollbacks;

        public CountingQueue(SyncTransport queue) { _queue = queue; }

        public event Action ItemAdded { add { _queue.ItemAdded += value; } remove { _queue.ItemAdded -= value; } }
        public void Initialize() { }
        public void Enqueue(params SyncQueueItem[] items) { _queue.Enqueue(items); }
        public bool QueueEmpty { get { return _queue.QueueEmpty; } }

        public SyncQueueLease NextOrNull()
        {
            var lease = _queue.NextOrNull();
            return lease == null ? null : new SyncQueueLease(lease.GetItem(), lease.Commit, () => { lease.Rollback(); Interlocked.Increment(ref Rollbacks); });
        }
    }
}
