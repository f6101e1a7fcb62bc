/*
 * Shared base for folders and groups in the sidebar, exposing a stored sidebar item's name,
 * expansion state, index and parent, plus rename and delete commands. Its own snapshot handler
 * forwards this item's updates to UpdateBindings on the UI dispatcher and raises IsExpanded when
 * that property is stored. Setters write through storage transactions. Dispose removes this
 * handler before calling DisposeDerived, so subclasses can release their own.
 */
using System;
using Snippets.Core;
using Snippets.Storage.Entities.Models;
using Snippets.UI.ViewModels.Sidebar;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Threading;
using System.Linq;

namespace Snippets.UI.ViewModels.Domain
{
	public abstract class SidebarItemViewModelBase : SidebarElementViewModelBase, IDisposable, IComparable<SidebarItemViewModelBase>
	{
		readonly SidebarItem _model;
		readonly StorageUpdater _storageUpdater;
		readonly DomainViewModelsContainer _rootContainer;
		readonly ICommand _renameCommand;
		readonly ICommand _deleteCommand;

		internal SidebarItemViewModelBase(SidebarItem model, StorageUpdater storageUpdater, DomainViewModelsContainer rootContainer)
		{
			_model = model;
			_storageUpdater = storageUpdater;
			_rootContainer = rootContainer;
			_renameCommand = new RenameSidebarItemAction(this);
			_deleteCommand = new DeleteSidebarItemCommand(this, _storageUpdater);

			_storageUpdater.AddSnapshotHandler(StorageUpdatedHandler);
		}

		public void Dispose()
		{
			_storageUpdater.RemoveSnapshotHandler(StorageUpdatedHandler);

			DisposeDerived();
		}

		protected abstract void DisposeDerived();

		void StorageUpdatedHandler(DataSnapshot changes)
		{
			var update = changes.UpdateSidebarItems().Where(u => u.GetName() == Key);

			ServiceLocator.CurrentApp().GetUiDispatcher().Invoke(new Action(() => this.UpdateBindings(update)));

			if (changes.UpdateSidebarItems().Any(u => u.GetName() == Key && u.GetValue() == "IsExpanded"))
				RaisePropertyChanged("IsExpanded");
		}

		internal SidebarItem Model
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
				if(value != null)
					value = value.Trim();

				// Input is trimmed first, and null, blank or unchanged names write nothing; for
				// example, " Docs " becomes "Docs".
				if(!string.IsNullOrEmpty(value) && value != Name)
				{
					var batch = _storageUpdater.BeginTransaction();
					batch.SetProperty<SidebarItem>(Key, "Name", value);
					batch.Commit();
				}
			}
		}

		public override bool IsExpanded
		{
			get { return _model.IsExpanded; }
			set
			{
				// Each assignment commits its own transaction, even when the value is unchanged,
				// while the getter still reads the model.
				var batch = _storageUpdater.BeginTransaction();
				batch.SetProperty<SidebarItem>(Key, "IsExpanded", value);
				batch.Commit();
			}
		}

		public override bool CanBeEdited
		{
			get { return true; }
		}

		/// <summary>
		/// Folders return their filtered child items; groups return an empty list.
		/// </summary>
		public abstract IList<SidebarItemViewModelBase> Children { get; }

		public long Index
		{
			get { return _model.Index; }
		}

		/// <summary>
		/// Sidebar items are ordered by their stored Index (filtered lists of them keep this order).
		/// </summary>
		public int CompareTo(SidebarItemViewModelBase other)
		{
			return Index.CompareTo(other.Index);
		}

		public SidebarItemViewModelBase Parent
		{
			get
			{
				// A null ParentKey marks a top-level item; otherwise Single throws unless exactly
				// one sidebar item has that key.
				if (_model.ParentKey == null) return null;

				return _rootContainer.GetSidebar().GetAllItemsOrdered().Single(s => s.Key == _model.ParentKey);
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
