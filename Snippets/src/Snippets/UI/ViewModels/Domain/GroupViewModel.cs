/*
 * Presents a sidebar group as a flat list of the snippets linked to it in the link repository,
 * leaving out trashed snippets; a group has no children. The snippet list is built lazily from the
 * main view model's snippets. It is re-filtered on the UI dispatcher when storage reports a change
 * that may affect it.
 */
using System;
using Snippets.Storage.Entities.Models;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Linq;

namespace Snippets.UI.ViewModels.Domain
{
	public class GroupViewModel : SidebarItemViewModelBase
	{
		readonly StorageUpdater _storageUpdater;
		readonly LinkRepository _storage;
		readonly DomainViewModelsContainer _rootContainer;
		FilteredCollection<SnippetViewModel> _snippets;

		internal GroupViewModel(SidebarItem model, StorageUpdater storageUpdater, DomainViewModelsContainer rootContainer)
			: base(model, storageUpdater, rootContainer)
		{
			_storageUpdater = storageUpdater;
			_rootContainer = rootContainer;
			_storage = ServiceLocator.Resolve<LinkRepository>();

			_storageUpdater.AddSnapshotHandler(StorageUpdatedHandler);
		}

		protected override void DisposeDerived()
		{
			_storageUpdater.RemoveSnapshotHandler(StorageUpdatedHandler);

			if (_snippets != null)
				_snippets.Dispose();
		}

		void StorageUpdatedHandler(DataSnapshot changes)
		{
			if (_snippets != null)
			{
				// Updates to snippets already listed catch edits such as moving one to the trash.
				// Link changes whose Key2 is this group catch snippets being linked to or unlinked
				// from it.
				var existingSnippetKeysUpdated = changes.UpdateSnippets().Any(o => _snippets.Any(s => s.Key == o.GetName()));
				var ourGroupUpdated = changes.AddedLinksBetweenSnippetsAndSidebarItems().Any(pair => pair.Key2 == Key) || changes.RemovedLinksBetweenSnippetsAndSidebarItems().Any(pair => pair.Key2 == Key);

				if (existingSnippetKeysUpdated || ourGroupUpdated)
					ServiceLocator.CurrentApp().GetUiDispatcher().Invoke(new Action(delegate { _snippets.Update(); }));
			}
		}

		public override IList<SidebarItemViewModelBase> Children
		{
			// A group never has children; a new empty array is returned on each read.
			get { return new SidebarItemViewModelBase[0]; }
		}

		public override IList<SnippetViewModel> Snippets
		{
			get
			{
				return _snippets ?? (_snippets = new FilteredCollection<SnippetViewModel>(
					_rootContainer.GetMainViewModel().Snippets,
					s => !s.IsInTrash && _storage.LinkExists<Snippet, SidebarItem>(s.Key, Key)));
			}
		}
	}
}
