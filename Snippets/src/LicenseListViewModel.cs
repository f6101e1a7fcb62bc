/*
 * Keeps an observable list of license view models in step with storage. The constructor loads
 * every stored license. A snapshot handler then appends inserted licenses and removes view models
 * whose Key matches a removed one. Collection edits go through the UI dispatcher, and Dispose
 * unsubscribes before disposing the items.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Snippets.Storage;
using Snippets.Storage.Entities.Models;
using Snippets.UI.ViewModels.Domain;

/// <summary>Collection of licenses.</summary>
internal sealed class LicenseListViewModel : IDisposable
{
    private readonly StorageUpdater _dataAccess;
    private readonly ObservableCollection<LicenseViewModel> _items;
    private ReadOnlyObservableCollection<LicenseViewModel> _readOnlyItems;

    /// <summary>Initializes a new instance of the LicenseListViewModel class.</summary>
    /// <param name="dataAccess">Storage updater.</param>
    public LicenseListViewModel(StorageUpdater dataAccess)
    {
        _dataAccess = dataAccess;
        _items = new ObservableCollection<LicenseViewModel>();

        // The read-only wrapper is built once over _items, so callers see later adds and removes
        // but cannot change the list themselves.
        this.SetItems(new ReadOnlyObservableCollection<LicenseViewModel>(_items));

        foreach (var license in ServiceLocator.Resolve<LinkRepository>().GetAll<License>())
        {
            this.Append(license);
        }

        // The snapshot handler is registered only after the initial licenses have been appended.
        _dataAccess.AddSnapshotHandler(this.DispatchChanges);
    }

    /// <inheritdoc />
    public void Dispose()
    {
        // Unsubscribing first keeps a snapshot from adding items while the existing ones are being
        // disposed.
        _dataAccess.RemoveSnapshotHandler(this.DispatchChanges);

        foreach (var license in _items)
        {
            license.Dispose();
        }
    }

    /// <summary>Gets created license items.</summary>
    public ReadOnlyObservableCollection<LicenseViewModel> ReadOnlyLicenses()
    {
        return _readOnlyItems;
    }

    /// <summary>Sets created license items.</summary>
    private void SetItems(ReadOnlyObservableCollection<LicenseViewModel> items)
    {
        _readOnlyItems = items;
    }

    /// <summary>Dispatches changes made in license models.</summary>
    private void DispatchChanges(DataSnapshot changes)
    {
        foreach (var insert in changes.Licenses())
        {
            this.Append(insert);
        }

        foreach (var remove in changes.RemovedLicenses())
        {
            // A removed key with no matching view model, such as one already removed, is skipped.
            var license = _items.FirstOrDefault(i => i.Key == remove);
            if (license == null)
            {
                continue;
            }

            this.Remove(license);
        }
    }

    /// <summary>Appends new created model.</summary>
    /// <param name="model">Created license model.</param>
    private void Append(License model)
    {
        // The view model is built on the calling thread; only the Add is passed to the dispatcher.
        var vm = new LicenseViewModel(model, this._dataAccess);

        ServiceLocator.CurrentApp().GetUiDispatcher().Invoke(new Action(() => _items.Add(vm)));
    }

    /// <summary>Delete removed model.</summary>
    /// <param name="model">Deleted license model.</param>
    private void Remove(LicenseViewModel model)
    {
        // The item leaves the collection before it is disposed.
        ServiceLocator.CurrentApp().GetUiDispatcher().Invoke(new Action(() => _items.Remove(model)));
        model.Dispose();
    }
}
