/*
 * Presents a sidebar folder whose children are the sidebar items that name it as parent, and whose
 * snippets merge those children's snippet lists. Both lists are built together on the first read
 * of Children or Snippets. After that, the children's change events add or remove each child's
 * list in the merge. Storage snapshots re-filter or re-sort the children on the UI dispatcher, but
 * only once the lists exist. This handler is separate from the one the base class registers.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Snippets.Storage.Entities.Models;
using System.Collections.Generic;
using System.Windows.Threading;

namespace Snippets.UI.ViewModels.Domain
{
	public sealed class FolderViewModel : SidebarItemViewModelBase
	{
		readonly StorageUpdater _storageUpdater;
		readonly DomainViewModelsContainer _rootContainer;
		FilteredCollection<SidebarItemViewModelBase> _children;
		MergedCollection<SnippetViewModel> _snippets;
		readonly ICommand _createFolderCommand;
		readonly ICommand _createGroupCommand;

		internal FolderViewModel(SidebarItem model, StorageUpdater storageUpdater, DomainViewModelsContainer rootContainer)
			: base(model, storageUpdater, rootContainer)
		{
			_storageUpdater = storageUpdater;
			_rootContainer = rootContainer;

			_createFolderCommand = new CreateFolderAction(this, _storageUpdater);
			_createGroupCommand = new CreateGroupAction(this, _storageUpdater);

			_storageUpdater.AddSnapshotHandler(StorageUpdatedHandler);
		}


		/// <summary>
		/// Runs from the base Dispose after the base handler is removed. The change handler is
		/// detached before the child list is disposed, and lists that were never read are skipped.
		/// </summary>
		protected override void DisposeDerived()
		{
			_storageUpdater.RemoveSnapshotHandler(StorageUpdatedHandler);

			if (_snippets != null) 				
				_snippets.Dispose();

			if (_children != null)
			{
				_children.CollectionChanged -= Children_CollectionChanged;
				_children.Dispose();
			}
		}

		void StorageUpdatedHandler(DataSnapshot changes)
		{
			if (_children != null)
			{
				// An IsExpanded change on this folder or on any current child re-filters the
				// children.
				if (changes.UpdateSidebarItems().Any(o => o.GetValue() == "IsExpanded" && ((o.GetName() == Key) || _children.Any(c => c.Key == o.GetName()))))
					ServiceLocator.CurrentApp().GetUiDispatcher().Invoke(new Action(delegate { _children.Update(); }));

				// Any stored update to a current child re-sorts the children, which are ordered by
				// Index.
				if (changes.UpdateSidebarItems().Any(u => _children.Any(c => c.Key == u.GetName())))
					ServiceLocator.CurrentApp().GetUiDispatcher().Invoke(new Action(delegate { _children.Sort(); }));
			}
		}

		void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					// The new child's snippet list joins the merge, so the folder's snippets
					// follow its children.
					_snippets.Add(((SidebarItemViewModelBase)e.NewItems[0]).Snippets);
					break;
				case NotifyCollectionChangedAction.Remove:
					_snippets.Remove(((SidebarItemViewModelBase)e.OldItems[0]).Snippets);
					break;
				// Replace, Move and Reset all throw, so only adds and removes may reach this
				// handler.
				case NotifyCollectionChangedAction.Replace:
					throw new NotImplementedException("FolderViewModel.Children will never change during its lifetime.");
				default:
					if (e.Action == NotifyCollectionChangedAction.Move)
						throw new NotImplementedException("This does not happen. We wouldn't be able to notice this.");

					if (e.Action == NotifyCollectionChangedAction.Reset)
						throw new NotImplementedException("Not implemented yet. It is needed only if the UI can handle moving this VM into another folder.");

					break;
			}
		}


		public override IList<SidebarItemViewModelBase> Children
		{
			get
			{
				if (_children == null)
					InitCollections();

				return _children;
			}
		}

		public override IList<SnippetViewModel> Snippets
		{
			get
			{
				if (_snippets == null)
					InitCollections();

				return _snippets;
			}
		}

		void InitCollections()
		{
			// Membership depends only on each item's ParentKey matching this folder's key.
			_children = new FilteredCollection<SidebarItemViewModelBase>(_rootContainer.GetSidebar().GetAllItemsOrdered(), sivm => sivm.Model.ParentKey == Key);
			_children.CollectionChanged += Children_CollectionChanged;

			// The merge starts from the children present now, and reading c.Snippets may build a
			// child folder's own lists in turn.
			_snippets = new MergedCollection<SnippetViewModel>(_children.Select(c => c.Snippets).ToArray());
		}

		public ICommand CreateFolderCommand
		{
			get { return _createFolderCommand; }
		}

		public ICommand CreateGroupCommand
		{
			get { return _createGroupCommand; }
		}
	}
}
