using System;
using Snippets.Storage.Entities.Models;
using Xunit;

/// <summary>
/// The usage tracker writes each use of a snippet into the entity store, where the tray's recent
/// list reads it.
/// </summary>
public class SnippetUsageTrackerTests
{
    [Fact]
    public void AUseIsTheSnippetsLastUseTimeAndAUseAfterStopIsNotRecorded()
    {
        LinkRepository store = Store();
        var snippet = EntityFactory.CreateSnippet(null);
        StorageUpdater updater = store.CreateUpdater(false);
        EntityContext context = updater.BeginTransaction();
        context.Insert(snippet);
        context.Commit();
        store.ReleaseUpdater(updater);
        var tracker = new SnippetUsageTrackerService(store);

        tracker.Start();
        DateTime before = DateTime.Now;
        tracker.RegisterUse(snippet.Key);
        DateTime used = store.Find<Snippet>(snippet.Key).DateLastUsed.Value;
        tracker.Stop();
        System.Threading.Thread.Sleep(20);
        tracker.RegisterUse(snippet.Key);

        Assert.InRange(used, before, DateTime.Now);
        Assert.Equal(used, store.Find<Snippet>(snippet.Key).DateLastUsed);
    }

    /// <summary>
    /// The entity store as App registers it.
    /// </summary>
    static LinkRepository Store()
    {
        TestServices.Register();
        return ServiceLocator.Resolve<LinkRepository>();
    }
}
