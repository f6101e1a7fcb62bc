/*
 * Wires each add-in's two callback slots to this class's events. Start subscribes to catalog
 * changes and fills the slots of every add-in already imported, and later imports get theirs as
 * they arrive. Stop clears the slots of the add-ins still imported. Handlers registered through
 * the Add and Remove methods receive the add-in and the dictionary it reported.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

/// <summary>
/// Passes on the preferences and storage each mounted add-in reports, with the add-in they come from.
/// Add-ins mounted while it runs are followed too.
/// </summary>
internal sealed class PreferenceSync
{
	private readonly DistributorCatalog _catalog;
	private event Action<DistributorModel, Dictionary<string, string>> PreferencesChanged;
	private event Action<DistributorModel, Dictionary<string, string>> StorageChanged;

	public PreferenceSync(DistributorCatalog catalog)
	{
		_catalog = catalog;
	}

	public void Start()
	{
		((INotifyCollectionChanged) _catalog.Imports).CollectionChanged += OnImportsChanged;
		// Subscribing before taking the snapshot means an add-in imported meanwhile is attached by
		// the event, by the snapshot, or by both, and attaching twice only overwrites the same
		// slots.
		foreach (var distributor in _catalog.Imports.ToArray())
			Attach(distributor);
	}

	public void Stop()
	{
		((INotifyCollectionChanged) _catalog.Imports).CollectionChanged -= OnImportsChanged;
		foreach (var distributor in _catalog.Imports.ToArray())
			Detach(distributor);
	}

	public void AddPreferencesChangedHandler(Action<DistributorModel, Dictionary<string, string>> handler)
	{
		PreferencesChanged += handler;
	}

	public void RemovePreferencesChangedHandler(Action<DistributorModel, Dictionary<string, string>> handler)
	{
		PreferencesChanged -= handler;
	}

	public void AddStorageChangedHandler(Action<DistributorModel, Dictionary<string, string>> handler)
	{
		StorageChanged += handler;
	}

	public void RemoveStorageChangedHandler(Action<DistributorModel, Dictionary<string, string>> handler)
	{
		StorageChanged -= handler;
	}

	private void OnImportsChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		if (e.NewItems != null)
			foreach (DistributorModel distributor in e.NewItems)
				Attach(distributor);
	}

	private void Attach(DistributorModel distributor)
	{
		// Each lambda reads the event field when the add-in calls back, not when it is attached,
		// so handlers added after Start still get reports; with none registered, Raise does
		// nothing.
		distributor.Callbacks.PreferencesChangedCallback = values => Raise(PreferencesChanged, distributor, values);
		distributor.Callbacks.StorageChangedCallback = values => Raise(StorageChanged, distributor, values);
	}

	private static void Detach(DistributorModel distributor)
	{
		distributor.Callbacks.PreferencesChangedCallback = null;
		distributor.Callbacks.StorageChangedCallback = null;
	}

	private static void Raise(Action<DistributorModel, Dictionary<string, string>> handler, DistributorModel distributor, Dictionary<string, string> values)
	{
		if (handler != null)
			handler(distributor, values);
	}
}
