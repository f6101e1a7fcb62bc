/*
 * Runs a set of add-in distributors. Enable builds the shared stores, catalog, operation host and
 * online hub in Start, and Disable tears them down in Stop. Each distributor's enabled flag and
 * filter live in the settings file store. Enabling or disabling one goes through the operation
 * host, then saves the flag and raises the state-changed event. Preference, storage, snippet and
 * data-snapshot events are routed to the stores or to the host, which is given only the
 * distributors enabled in settings. Most members rely on Start having run, since the collaborator
 * fields stay null until then.
 */
using Snippets.Distributing.SettingsFiles;
using Snippets.Distributing.StorageFiles;
using Snippets.Distributing.Updates;
using Snippets.Storage.Entities.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

internal sealed partial class SnippetManager : DistributingFeature, ISnippetManager
{
    /// <summary>
    /// The constructor only clears the flag; no collaborator exists until Enable runs Start.
    /// </summary>
    public SnippetManager()
    {
        this.SetEnabledState(false);
    }

    public ReadOnlyObservableCollection<DistributorModel> Distributors
    {
        get
        {
            // catalog is assigned in Start, so reading this before the first Enable dereferences
            // null.
            return catalog.Imports;
        }
    }

    public bool Enabled
    {
        get
        {
            return enabled;
        }
    }

    private void SetEnabledState(bool value)
    {
        enabled = value;
    }

    public void Enable()
    {
        // The guard stops a second Enable from rerunning Start, which would build a second set of
        // stores and subscribe every handler again.
        if (!Enabled)
        {
            Start();
            // The flag is set only after Start returns, so if Start throws, Enabled stays false.
            this.SetEnabledState(true);
        }
    }

    public void Disable()
    {
        if (Enabled)
        {
            // Stop works on the instances made by the last Start; the flag is cleared only after
            // it returns.
            Stop();
            this.SetEnabledState(false);
        }
    }

    public void EnableSnippet(DistributorModel distributor)
    {
        // Install runs first, then the flag is saved, so state-changed listeners already see
        // IsSnippetEnabled as true. Activation tracking starts last, and OnOperationMessage ends
        // it.
        if (!settingsFiles.IsEnabled(distributor))
        {
            operationHost.Install(distributor);
            settingsFiles.SetEnabled(distributor, true);
            this.OnSnippetStateChanged(distributor);
            activeTracker.BeginActivation(distributor);
        }
    }

    public void DisableSnippet(DistributorModel distributor)
    {
        // Calling this on a distributor that is already disabled does nothing and raises no event.
        if (settingsFiles.IsEnabled(distributor))
        {
            operationHost.Uninstall(distributor);
            settingsFiles.SetEnabled(distributor, false);
            this.OnSnippetStateChanged(distributor);
        }
    }

    /// <summary>
    /// The add-in is unmounted once the calls queued for it (its uninstall from the target among
    /// them) have run; the uninstall service deletes the file when the unloaded AppDomain lets go
    /// of it.
    /// </summary>
    public void UninstallSnippet(DistributorModel distributor)
    {
        // DisableSnippet does nothing for an already disabled distributor, so unmounting and
        // scheduling still happen for one that was never enabled.
        DisableSnippet(distributor);
        operationHost.Unmount(distributor);
        ((DistributorUninstallService)ServiceLocator.Resolve<IDistributorInstallerService>()).ScheduleUninstall(distributor.AssemblyPath);
    }

    public bool IsSnippetEnabled(DistributorModel distributor)
    {
        return (settingsFiles.IsEnabled(distributor));
    }

    public void AddSnippetStateChanged(Action<DistributorModel> handler)
    {
        snippetStateChanged += handler;
    }

    public void RemoveSnippetStateChanged(Action<DistributorModel> handler)
    {
        snippetStateChanged -= handler;
    }

    private void OnSnippetStateChanged(DistributorModel distributor)
    {
        // Handlers run synchronously on the calling thread, in the order they were added.
        if (snippetStateChanged != null)
        {
            snippetStateChanged(distributor);
        }
    }

    public StandardFilter GetFilter(DistributorModel distributor)
    {
        return settingsFiles.GetFilter(distributor);
    }

    public void SetFilter(DistributorModel distributor, StandardFilter filter)
    {
        // The filter is saved and listeners are told even when the distributor is disabled. Only
        // enabled ones have preferences pushed to the host.
        settingsFiles.SetFilter(distributor, filter);
        OnSnippetFilterChanged(distributor);
        if (settingsFiles.IsEnabled(distributor))
        {
            operationHost.ApplyPreferences(distributor);
        }
    }

    public void AddSnippetFilterChanged(Action<DistributorModel> handler)
    {
        snippetFilterChanged += handler;
    }

    public void RemoveSnippetFilterChanged(Action<DistributorModel> handler)
    {
        snippetFilterChanged -= handler;
    }

    private void OnSnippetFilterChanged(DistributorModel distributor)
    {
        if (snippetFilterChanged != null)
        {
            snippetFilterChanged(distributor);
        }
    }

    public bool IsSnippetActivating(DistributorModel distributor)
    {
        return activeTracker.IsActivating(distributor);
    }

    public void AddActivationHandler(Action<DistributorModel> handler)
    {
        activeTracker.AddActivationHandler(handler);
    }

    public void RemoveActivationHandler(Action<DistributorModel> handler)
    {
        activeTracker.RemoveActivationHandler(handler);
    }

    public bool HasEnabledName(string name)
    {
        // The name and this manager are captured in a context whose Matches predicate is tested
        // against each enabled distributor. Any stops at the first hit and gives false when none
        // are enabled.
        NameFilterContext context = new NameFilterContext();
        context.searchName = name;
        context.owner = this;
        return EnabledDistributors().Any(context.Matches);
    }

    private static bool MatchesAnyName(string name, IEnumerable<string> names)
    {
        NameListContext context = new NameListContext();
        context.name = name;
        // Any gives false for an empty name list.
        return names.Any(context.Matches);
    }

    private static bool MatchesName(string name, string candidate)
    {
        // A candidate matches when it is exactly the name or equals the name placed into the
        // string-table format. Both comparisons are ordinal and case-sensitive.
        return (candidate == name) || (candidate == string.Format(StringTable.Get(-644050613), name));
    }

    public bool IsDistributorFile(string path)
    {
        return DistributorOperations.IsDistributorFile(path);
    }

    public void RefreshDistributors()
    {
        onlineHub.Refresh();
    }

    public ReadOnlyObservableCollection<OnlineDistributor> AvailableDistributors
    {
        get
        {
            return onlineHub.AvailableDistributors;
        }
    }

    public ReadOnlyObservableCollection<OnlineDistributor> UpdatedDistributors
    {
        get
        {
            return onlineHub.UpdatedDistributors;
        }
    }

    public OnlineDistributor FindOnlineDistributor(string name)
    {
        DistributorNameContext context = new DistributorNameContext();
        context.name = name;
        // Union drops duplicates under default equality and yields available entries before
        // updated ones. A match in AvailableDistributors therefore wins, and null comes back when
        // neither list matches.
        return onlineHub.AvailableDistributors.Union(onlineHub.UpdatedDistributors).FirstOrDefault(context.Matches);
    }

    public LocalInstallation CreateSnippetOperation(string path)
    {
        return operations.CreateSnippetOperation(path);
    }

    public OnlineDistributorOperation CreateOnlineUpdate(string name)
    {
        OnlineDistributor distributor = FindOnlineDistributor(name);
        // An unknown name gives null, not an exception, so callers must check the result.
        if (distributor == null)
        {
            return null;
        }
        return operations.CreateOnlineUpdate(distributor);
    }

    public void RefreshSnippet(DistributorModel distributor)
    {
        operations.StartDistributorOperation(distributor);
    }

    public ReadOnlyObservableCollection<InstallStepBase> Operations
    {
        get
        {
            return operations.Operations;
        }
    }

    public InstallStepBase GetDistributor(string key)
    {
        // Gives the first operation whose Name equals key exactly, or null.
        return operations.Operations.FirstOrDefault(operation => operation.Name == key);
    }

    private void Start()
    {
        // The order follows dependencies. The settings and storage stores are loaded before
        // OperationHost takes them, and the catalog is remounted before PreferenceSync and the
        // host use it. LoadDistributors and SyncDistributors need all three ready, because
        // EnabledDistributors reads both settingsFiles and catalog.
        string settingsFolder = ServiceLocator.Resolve<IAppPaths>().GetSettingsFolder();
        storageUpdater = ServiceLocator.CurrentApp().GetMainViewModel().UIStorageUpdater;
        storageUpdater.AddSnapshotHandler(OnDataChanged);
        settingsFiles = new SettingsFileStore(settingsFolder);
        settingsFiles.LoadAll();
        storageFiles = new StorageFileStore(settingsFolder);
        storageFiles.LoadAll();
        activeTracker = new ActiveSnippetTracker();
        catalog = new DistributorCatalog(settingsFolder);
        catalog.Remount();
        preferenceSync = new PreferenceSync(catalog);
        preferenceSync.Start();
        snippetCache = new SnippetCache(storageUpdater);
        snippetCache.Start();
        operationHost = new OperationHost(catalog, settingsFiles, storageFiles);
        operationHost.Start();
        operationHost.AddDistributorFailedHandler(OnDistributorFailed);
        operationHost.AddOperationMessageHandler(OnOperationMessage);
        operations = new DistributorOperations(catalog, operationHost, settingsFiles, settingsFolder);
        // EnabledDistributors is a deferred query, so each call re-reads the current settings;
        // both calls here see the same set only because nothing changes between them.
        operationHost.LoadDistributors(EnabledDistributors());
        operationHost.SyncDistributors(EnabledDistributors());
        preferenceSync.AddPreferencesChangedHandler(OnPreferencesChanged);
        preferenceSync.AddStorageChangedHandler(OnStorageChanged);
        snippetCache.AddSnippetUpdatedHandler(OnSnippetUpdated);
        snippetCache.AddSnippetTrashedHandler(OnSnippetTrashed);
        onlineHub = new OnlineDistributorLoader(this);
        onlineHub.Start();
    }

    private void Stop()
    {
        // The online hub is stopped first and the enabled distributors are unloaded while the host
        // still runs. The handlers are removed before the caches and syncs stop, and the catalog
        // is unmounted last. The fields are not cleared; a later Enable replaces them with new
        // instances.
        onlineHub.Stop();
        operationHost.UnloadDistributors(EnabledDistributors());
        preferenceSync.RemovePreferencesChangedHandler(OnPreferencesChanged);
        preferenceSync.RemoveStorageChangedHandler(OnStorageChanged);
        snippetCache.RemoveSnippetUpdatedHandler(OnSnippetUpdated);
        snippetCache.RemoveSnippetTrashedHandler(OnSnippetTrashed);
        operationHost.Stop();
        operationHost.RemoveDistributorFailedHandler(OnDistributorFailed);
        operationHost.RemoveOperationMessageHandler(OnOperationMessage);
        snippetCache.Stop();
        snippetCache.Dispose();
        preferenceSync.Stop();
        storageUpdater.RemoveSnapshotHandler(OnDataChanged);
        catalog.UnmountAll();
    }

    private void OnDistributorFailed(DistributorModel distributor)
    {
        // A failure reported by the host goes through DisableSnippet, so uninstall, the saved flag
        // and the state-changed event all follow.
        DisableSnippet(distributor);
    }

    private void OnOperationMessage(DistributorModel distributor, string message, bool succeeded)
    {
        // A success message is shown only when no activation is pending, so the message ending an
        // activation begun by EnableSnippet is not shown. EndActivation runs on every success, and
        // failures are always shown.
        if (succeeded)
        {
            if (!activeTracker.IsActivating(distributor))
            {
                DialogService.GetInstance().ShowTextAlert(message);
            }
            activeTracker.EndActivation(distributor);
        }
        else
        {
            DialogService.GetInstance().ShowTextAlert(message);
        }
    }

    private void OnPreferencesChanged(DistributorModel distributor, Dictionary<string, string> values)
    {
        // The stored custom preferences are replaced by the whole dictionary, one Preference per
        // pair; an empty dictionary stores an empty array.
        settingsFiles.SetCustomPreferences(distributor, new CustomPreferences
        {
            Pairs = values.Select(pair => new Preference(pair)).ToArray()
        });
        if (settingsFiles.IsEnabled(distributor))
        {
            operationHost.ApplyPreferences(distributor);
        }
    }

    private void OnStorageChanged(DistributorModel distributor, Dictionary<string, string> values)
    {
        // The same replace-all rule applies to storage, but the host is not notified.
        storageFiles.SetDistributorStorage(distributor, new DistributorStorage
        {
            Pairs = values.Select(pair => new StoragePair(pair)).ToArray()
        });
    }

    private void OnSnippetUpdated(Snippet snippet)
    {
        // Only the distributors enabled at this moment hear about the changed snippet.
        operationHost.HandleSnippetUpdated(EnabledDistributors(), snippet);
    }

    private void OnSnippetTrashed(Snippet snippet)
    {
        operationHost.HandleSnippetTrashed(EnabledDistributors(), snippet);
    }

    private void OnDataChanged(DataSnapshot snapshot)
    {
        // Labels and sidebar items removed in the snapshot are taken out of every stored filter.
        foreach (string category in snapshot.RemovedLabels())
        {
            settingsFiles.FilterOutLabel(category);
        }
        foreach (string alias in snapshot.RemovedSidebarItems())
        {
            settingsFiles.FilterOutGroup(alias);
        }
    }

    private IEnumerable<DistributorModel> EnabledDistributors()
    {
        // The query is lazy; it is evaluated again each time it is enumerated.
        return catalog.Imports.Where(IsDistributorEnabled);
    }

    private bool IsDistributorEnabled(DistributorModel distributor)
    {
        return settingsFiles.IsEnabled(distributor);
    }

    /// <summary>
    /// All collaborators below are created in Start and are null before the first Enable.
    /// </summary>
    private StorageUpdater storageUpdater;
    private DistributorCatalog catalog;
    private SnippetCache snippetCache;
    private DistributorOperations operations;
    private PreferenceSync preferenceSync;
    private SettingsFileStore settingsFiles;
    private StorageFileStore storageFiles;
    private OperationHost operationHost;
    private ActiveSnippetTracker activeTracker;
    private OnlineDistributorHub onlineHub;
    /// <summary>
    /// These back the Add/Remove pairs and can be subscribed before Enable.
    /// </summary>
    private event Action<DistributorModel> snippetStateChanged;
    private event Action<DistributorModel> snippetFilterChanged;
    private bool enabled;

    private sealed partial class NameFilterContext
    {
        /// <summary>
        /// Holds the values HasEnabledName captures for its Matches predicate.
        /// </summary>
        public SnippetManager owner;
        public string searchName;
    }

    private sealed partial class NameListContext
    {
        /// <summary>
        /// Holds the name MatchesAnyName compares against each list entry.
        /// </summary>
        public string name;
    }

    private sealed partial class DistributorNameContext
    {
        /// <summary>
        /// Holds the name FindOnlineDistributor searches for.
        /// </summary>
        public string name;
    }
}
