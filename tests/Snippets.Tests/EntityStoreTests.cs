/*
 * These tests run the entity store as resolved through ServiceLocator. Updaters created from
 * LinkRepository open transactions, and each commit is written to the database and handed as one
 * DataSnapshot to subscribed updaters. The tests also cover SnippetCache's trash reports and the
 * demo-data import. Store() registers the test services before resolving, so all tests share one
 * store. Because other classes commit to that store as well, assertions match snapshots by
 * entities created in the same test. Updaters are released at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Snippets.Storage.Entities.Models;
using Xunit;

/// <summary>
/// The entity store as the program joins it: LinkStore registered as LinkRepository, reading and
/// writing the database through IDataStore.
/// </summary>
public class EntityStoreTests
{
    static LinkRepository Store()
    {
        TestServices.Register();
        return ServiceLocator.Resolve<LinkRepository>();
    }

    [Fact]
    public void ACommitIsInTheDatabaseAndReachesEachSubscriberAsOneSnapshot()
    {
        var store = Store();
        // The only effect of the flag checked here is that the updater created with false gets no
        // snapshot of its own commits.
        var ui = store.CreateUpdater(true);
        var sync = store.CreateUpdater(false);
        var toUi = new List<DataSnapshot>();
        var toSync = new List<DataSnapshot>();
        // Handlers lock their list because snapshots may arrive on another thread. Reads take a
        // copy with ToArray.
        ui.AddSnapshotHandler(s => { lock (toUi) toUi.Add(s); });
        sync.AddSnapshotHandler(s => { lock (toSync) toSync.Add(s); });

        var label = EntityFactory.CreateLabel();
        var snippet = EntityFactory.CreateSnippet("sql");
        var context = ui.BeginTransaction();
        context.Insert(label);
        context.Insert(snippet);
        context.LinkWith<Label, Snippet>(label.Key, snippet.Key);
        context.Commit();

        // Other test classes commit to the same store meanwhile: only this commit's snapshots count.
        var snapshot = Assert.Single(toUi.ToArray(), s => s.Snippets().Contains(snippet));
        // Assert.Same shows both subscribers get the same snapshot instance, not copies.
        Assert.Same(snapshot, Assert.Single(toSync.ToArray(), s => s.Snippets().Contains(snippet)));
        // LinkWith<Label, Snippet> was given the label key first. The snapshot still records the
        // link with the snippet key first.
        Assert.Equal(new Link(snippet.Key, label.Key), Assert.Single(snapshot.AddedLinksBetweenSnippetsAndLabels()));

        // The sync updater does not hear of its own commits.
        context = sync.BeginTransaction();
        context.SetProperty<Snippet>(snippet.Key, "Name", "renamed");
        context.Commit();
        Assert.Single(toUi.ToArray(), s => s.UpdateSnippets().Any(e => e.GetName() == snippet.Key));
        Assert.DoesNotContain(toSync.ToArray(), s => s.UpdateSnippets().Any(e => e.GetName() == snippet.Key));

        // A separate LinkStore loaded afresh shows the rename and the link reached the database.
        // The DateAdded check shows the date survives the round trip.
        var reloaded = new LinkStore();
        reloaded.Load();
        var stored = reloaded.Find<Snippet>(snippet.Key);
        Assert.Equal("renamed", stored.Name);
        Assert.Equal(snippet.DateAdded, stored.DateAdded);
        Assert.True(reloaded.LinkExists<Snippet, Label>(snippet.Key, label.Key));
        store.ReleaseUpdater(ui);
        store.ReleaseUpdater(sync);
    }

    [Fact]
    public void SnippetCacheReportsASnippetMovedToTheTrashOnce()
    {
        var store = Store();
        var ui = store.CreateUpdater(true);
        var snippet = EntityFactory.CreateSnippet("sql");
        var context = ui.BeginTransaction();
        context.Insert(snippet);
        context.Commit();

        var trashed = 0;
        var changed = 0;
        var addedTrashed = 0;
        // Handlers are attached before Start so that no report from the commits below is missed.
        var cache = new SnippetCache(ui);
        var inTrash = EntityFactory.CreateSnippet("sql");
        inTrash.DateRemoved = DateTime.Now;
        cache.AddSnippetTrashedHandler(s => { if (s.Key == snippet.Key) trashed++; if (s.Key == inTrash.Key) addedTrashed++; });
        cache.AddSnippetUpdatedHandler(s => { if (s.Key == snippet.Key) changed++; });
        cache.Start();
        // Trashing is expected to be reported once over these two commits. Renaming a snippet
        // already in the trash must not count as a second trash.
        context.SetProperty<Snippet>(snippet.Key, "DateRemoved", DateTime.Now);
        context.Commit();
        context.SetProperty<Snippet>(snippet.Key, "Name", "still in the trash");
        context.Commit();
        // A snippet that arrives already in the trash (as a download may bring it) is reported too.
        context.Insert(inTrash);
        // The snippet is inserted with DateRemoved already set, so it counts in addedTrashed, not
        // trashed.
        context.Commit();
        cache.Dispose();
        cache.Stop();

        Assert.Equal(1, trashed);
        Assert.Equal(1, changed);
        Assert.Equal(1, addedTrashed);
        store.ReleaseUpdater(ui);
    }

    [Fact]
    public void TheDemoImportAddsItsDataOnceAndRecreatesADeletedDemoSnippet()
    {
        var store = Store();

        // The import builds a "Web" folder under "Demo snippets" and a "Useful" label, and links
        // the demo snippets to both.
        new DatabaseInstaller().ImportDemoData();

        var web = store.GetAll<SidebarItem>().Single(i => i.Name == "Web");
        Assert.Equal(store.GetAll<SidebarItem>().Single(i => i.Name == "Demo snippets").Key, web.ParentKey);
        var debounce = store.GetAll<Snippet>().Single(s => s.Name == "Debounce a function");
        Assert.Equal("javascript", debounce.HighlightKey);
        Assert.True(store.LinkExists<Snippet, SidebarItem>(debounce.Key, web.Key));
        var useful = store.GetAll<Label>().Single(l => l.Name == "Useful");
        Assert.True(store.LinkExists<Snippet, Label>(debounce.Key, useful.Key));
        string export = Path.GetTempFileName();
        FilesService.ExportToFile(store.GetAll<Snippet>().Single(s => s.Name == "Hello world in C#"), export);
        // The exported text starts with bare \n line ends.
        Assert.StartsWith("using System;\n\nclass Program", File.ReadAllText(export));

        var updater = store.CreateUpdater(false);
        var context = updater.BeginTransaction();
        context.Remove<Snippet>(debounce.Key);
        context.Commit();
        store.ReleaseUpdater(updater);
        // After the debounce snippet is deleted, a second import must recreate it. It must not add
        // a second "Web" folder or "Useful" label, and it links the new snippet to the same keys
        // as before.
        new DatabaseInstaller().ImportDemoData();

        Assert.Single(store.GetAll<SidebarItem>(), i => i.Name == "Web");
        Assert.Single(store.GetAll<Label>(), l => l.Name == "Useful");
        debounce = store.GetAll<Snippet>().Single(s => s.Name == "Debounce a function");
        Assert.True(store.LinkExists<Snippet, SidebarItem>(debounce.Key, web.Key));
        Assert.True(store.LinkExists<Snippet, Label>(debounce.Key, useful.Key));
    }
}
