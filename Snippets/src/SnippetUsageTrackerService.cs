using System;
using Snippets.Storage.Entities.Models;

/// <summary>
/// Writes the time of each use to the snippet through its own unit of work.
/// </summary>
internal sealed class SnippetUsageTrackerService : SnippetUsageTracker
{
    private LinkRepository _storage;
    private StorageUpdater _updater;

    public SnippetUsageTrackerService()
    {
    }

    internal SnippetUsageTrackerService(LinkRepository storage)
    {
        _storage = storage;
    }

    public void Start()
    {
        if (_storage == null)
        {
            _storage = ServiceLocator.Resolve<LinkRepository>();
        }
        // The tracker only writes, so it does not need to hear of its own commits.
        _updater = _storage.CreateUpdater(false);
    }

    public void Stop()
    {
        if (_updater != null)
        {
            _storage.ReleaseUpdater(_updater);
            _updater = null;
        }
    }

    /// <summary>
    /// Uses before Start or after Stop, and of snippets no longer in the store, are not recorded.
    /// </summary>
    public void RegisterUse(string key)
    {
        StorageUpdater updater = _updater;
        if (updater == null || key == null || _storage.Find<Snippet>(key) == null)
        {
            return;
        }
        EntityContext context = updater.BeginTransaction();
        context.SetProperty<Snippet>(key, "DateLastUsed", DateTime.Now);
        context.Commit();
    }
}
