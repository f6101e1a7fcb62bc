/*
 * Presents a highlight in the sidebar together with the non-trashed snippets whose HighlightKey
 * equals its key. Every storage snapshot passes the highlight's own updates to UpdateBindings on
 * the UI dispatcher. Once the snippet list has been read, snippet updates can also re-filter it
 * there. The IsHidden and IsDefault setters write through a storage transaction instead of
 * changing the model.
 */
using System;
using Snippets.Storage.Entities.Models;
using Snippets.UI.ViewModels.Sidebar;
using Snippets.Core;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Threading;
using System.Linq;

namespace Snippets.UI.ViewModels.Domain
{
	public class HighlightViewModel : SidebarElementViewModelBase, IDisposable
	{
		readonly Highlight _model;
		readonly StorageUpdater _storageUpdater;
		readonly DomainViewModelsContainer _rootContainer;

		FilteredCollection<SnippetViewModel> _snippets;
		readonly ICommand _hideCommand;

		internal HighlightViewModel(Highlight model, StorageUpdater storageUpdater, DomainViewModelsContainer rootContainer)
		{
			_model = model;
			_storageUpdater = storageUpdater;
			_rootContainer = rootContainer;

			_storageUpdater.AddSnapshotHandler(StorageUpdatedHandler);
			_hideCommand = new HideHighlightCommand(this);
		}

		public void Dispose()
		{
			_storageUpdater.RemoveSnapshotHandler(StorageUpdatedHandler);

			if (_snippets != null)
				_snippets.Dispose();
		}

		void StorageUpdatedHandler(DataSnapshot changes)
		{
			// This query is deferred, so it is filtered only when UpdateBindings enumerates it.
			// UpdateBindings runs on every snapshot, even when nothing matches.
			var update = changes.UpdateHighlights().Where(u => u.GetName() == Key);

			ServiceLocator.CurrentApp().GetUiDispatcher().Invoke(new Action(() => this.UpdateBindings(update)));

			if (_snippets != null)
			{
				var existingSnippetKeysUpdated = changes.UpdateSnippets().Any(o => _snippets.Any(s => s.Key == o.GetName()));
				// A HighlightKey change counts when its new value is this key (a snippet joining)
				// or when the snippet is already listed (a snippet leaving).
				var highlightKeysUpdated = changes.UpdateSnippets().Any(o => o.GetValue() == "HighlightKey" && (((o.GetData() as string) == Key) || _snippets.Any(c => c.Key == o.GetName())));

				if(existingSnippetKeysUpdated || highlightKeysUpdated)
					ServiceLocator.CurrentApp().GetUiDispatcher().Invoke(new Action(delegate { _snippets.Update(); }));
			}
		}

		internal Highlight Model
		{
			get { return _model; }
		}

		public string Key
		{
			get { return _model.Key; }
		}

		public override string Name
		{
			get { return _model.Name; }
			// Highlight names cannot be edited here; assignments are ignored.
			set { }
		}

		public bool IsHidden
		{
			get { return _model.IsHidden; }
			set
			{
				// The model is not touched here; the new value is committed to storage as a
				// one-property transaction.
				var batch = _storageUpdater.BeginTransaction();
				batch.SetProperty<Highlight>(Key, "IsHidden", value);
				batch.Commit();
			}
		}

		public bool IsDefault
		{
			get { return _model.IsDefault; }
			set
			{
				var batch = _storageUpdater.BeginTransaction();
				batch.SetProperty<Highlight>(Key, "IsDefault", value);
				batch.Commit();
			}
		}

		public override IList<SnippetViewModel> Snippets
		{
			get
			{
				return _snippets ?? (_snippets = new FilteredCollection<SnippetViewModel>(
					_rootContainer.GetMainViewModel().Snippets,
					s => !s.IsInTrash && s.Model.HighlightKey == Key));
			}
		}

		public ICommand HideCommand
		{
			get { return _hideCommand; }
		}
	}
}
