/*
 * Presents a label in the sidebar with the non-trashed snippets linked to it in the link
 * repository, plus commands to rename or delete it. Each storage snapshot passes this label's
 * updates to UpdateBindings on the UI dispatcher. Once the snippet list exists, it is re-filtered
 * there when a listed snippet changes or when a snippet link involving this label is added or
 * removed. Renames are written to storage through a transaction rather than to the model.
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
	public class LabelViewModel : SidebarElementViewModelBase, IDisposable
	{
		readonly Label _model;
		readonly StorageUpdater _storageUpdater;
		readonly LinkRepository _storage;
		readonly DomainViewModelsContainer _rootContainer;

		FilteredCollection<SnippetViewModel> _snippets;
		readonly ICommand _renameCommand;
		readonly ICommand _deleteCommand;

		internal LabelViewModel(Label model, StorageUpdater storageUpdater, DomainViewModelsContainer rootContainer)
		{
			_model = model;
			_storageUpdater = storageUpdater;
			_rootContainer = rootContainer;
			// Link lookups go through the repository resolved from the service locator, not
			// through the updater.
			_storage = ServiceLocator.Resolve<LinkRepository>();

			_storageUpdater.AddSnapshotHandler(StorageUpdatedHandler);
			_renameCommand = new BeginLabelEditCommand(this);
			_deleteCommand = new DeleteLabelCommand(this, _storageUpdater);
		}

		public void Dispose()
		{
			_storageUpdater.RemoveSnapshotHandler(StorageUpdatedHandler);

			if(_snippets != null)
				_snippets.Dispose();
		}

		void StorageUpdatedHandler(DataSnapshot changes)
		{
			var update = changes.UpdateLabels().Where(u => u.GetName() == Key);

			ServiceLocator.CurrentApp().GetUiDispatcher().Invoke(new Action(() => this.UpdateBindings(update)));

			if (_snippets != null)
			{
				var existingSnippetKeysUpdated = changes.UpdateSnippets().Any(o => _snippets.Any(s => s.Key == o.GetName()));
				// Adding or removing a link to this label changes membership without any snippet
				// update, so it is checked separately.
				var ourLabelUpdated = changes.AddedLinksBetweenSnippetsAndLabels().Any(pair => pair.Key2 == Key) || changes.RemovedLinksBetweenSnippetsAndLabels().Any(pair => pair.Key2 == Key);

				if (existingSnippetKeysUpdated || ourLabelUpdated)
					ServiceLocator.CurrentApp().GetUiDispatcher().Invoke(new Action(delegate { _snippets.Update(); }));
			}
		}

		internal Label Model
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
			set
			{
				// The name is trimmed first, so "  Work " is stored as "Work". Null, empty or
				// all-blank input is ignored, as is a name equal to the current one, and then no
				// transaction is opened.
				if(value != null)
					value = value.Trim();

				if(!string.IsNullOrEmpty(value) && value != Name)
				{
					var batch = _storageUpdater.BeginTransaction();
					batch.SetProperty<Label>(Key, "Name", value);
					batch.Commit();
				}
			}
		}

		public override bool CanBeEdited
		{
			get { return true; }
		}

		public override IList<SnippetViewModel> Snippets
		{
			get
			{
				return _snippets ?? (_snippets = new FilteredCollection<SnippetViewModel>(
					_rootContainer.GetMainViewModel().Snippets,
					s => !s.IsInTrash && _storage.LinkExists<Snippet, Label>(s.Key, Key)));
			}
		}

		public ICommand RenameCommand
		{
			get { return _renameCommand; }
		}

		public ICommand DeleteCommand
		{
			get { return _deleteCommand; }
		}
	}
}
