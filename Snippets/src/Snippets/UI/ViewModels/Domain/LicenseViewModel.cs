/*
 * Wraps a stored license for display, with NoLicense as a shared placeholder built from a null
 * model and a null updater. For the placeholder, no snapshot handler is added or removed, and Key,
 * Name and Text return fixed fallbacks. For a real license, each snapshot's matching updates go to
 * UpdateBindings on the UI dispatcher.
 */
using System;
using Snippets.Core;
using Snippets.Storage.Entities.Models;
using System.Windows.Threading;
using System.Linq;

namespace Snippets.UI.ViewModels.Domain
{
	public class LicenseViewModel : ViewModelBase, IDisposable
	{
		readonly License _model;
		readonly StorageUpdater _storageUpdater;

		public static LicenseViewModel NoLicense = new LicenseViewModel(null, null);

		internal LicenseViewModel(License model, StorageUpdater storageUpdater)
		{
			_model = model;
			_storageUpdater = storageUpdater;

			// Returning here keeps the null updater of NoLicense from being used.
			if (_model == null) return;

			_storageUpdater.AddSnapshotHandler(StorageUpdatedHandler);
		}

		public void Dispose()
		{
			if (_model == null) return;

			_storageUpdater.RemoveSnapshotHandler(StorageUpdatedHandler);
		}

		void StorageUpdatedHandler(DataSnapshot changes)
		{
			var update = changes.UpdateLicenses().Where(u => u.GetName() == Key);

			ServiceLocator.CurrentApp().GetUiDispatcher().Invoke(new Action(() => this.UpdateBindings(update)));
		}

		internal License Model
		{
			get { return _model; }
		}

		public string Key
		{
			get { return _model == null ? null : _model.Key; }
		}

		public string Name
		{
			get { return _model == null ? "No license present" : _model.Name; }
		}

		public string Text
		{
			get { return _model == null ? string.Empty : _model.Text; }
		}
	}
}
