using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Snippets.UI.ViewModels
{
	/// <summary>
	/// Live read-only list of the source items that pass a filter, in source order, or ordered by
	/// the items themselves when they are comparable. It follows the source's collection changes
	/// and every source item's property changes, and reports each difference as single-item Add
	/// and Remove notifications (never Reset, Move or Replace). Dispose drops the subscriptions.
	/// </summary>
	public class FilteredCollection<T> : ReadOnlyObservableCollection<T>, IDisposable
	{
		private readonly ObservableCollection<T> _items;
		private readonly IEnumerable<T> _source;
		private readonly Func<T, bool> _filter;
		private readonly HashSet<INotifyPropertyChanged> _watchedItems = new HashSet<INotifyPropertyChanged>();

		public FilteredCollection(IEnumerable<T> source, Func<T, bool> filter)
			: this(new ObservableCollection<T>(), source, filter)
		{
		}

		private FilteredCollection(ObservableCollection<T> items, IEnumerable<T> source, Func<T, bool> filter)
			: base(items)
		{
			_items = items;
			_source = source;
			_filter = filter;

			var observableSource = _source as INotifyCollectionChanged;
			if (observableSource != null)
				observableSource.CollectionChanged += Source_CollectionChanged;

			Update();
		}

		/// <summary>
		/// Raised for every item added to or removed from this list.
		/// </summary>
		public new event NotifyCollectionChangedEventHandler CollectionChanged
		{
			add { base.CollectionChanged += value; }
			remove { base.CollectionChanged -= value; }
		}

		public virtual void Dispose()
		{
			var observableSource = _source as INotifyCollectionChanged;
			if (observableSource != null)
				observableSource.CollectionChanged -= Source_CollectionChanged;

			foreach (var item in _watchedItems)
				item.PropertyChanged -= Item_PropertyChanged;
			_watchedItems.Clear();
		}

		/// <summary>
		/// Filters the source again and brings this list in line with the result.
		/// </summary>
		public void Update()
		{
			WatchSourceItems();

			IEnumerable<T> passed = _source.Where(_filter);
			if (typeof(IComparable<T>).IsAssignableFrom(typeof(T)))
				passed = passed.OrderBy(item => item, Comparer<T>.Default);
			var target = passed.ToList();

			var wanted = new HashSet<T>(target);
			for (int i = _items.Count - 1; i >= 0; i--)
			{
				if (!wanted.Contains(_items[i]))
					_items.RemoveAt(i);
			}

			// Position by position: an item found further down is taken out and put in again at its
			// new place, a missing one is inserted, and what is left over at the end is removed.
			for (int i = 0; i < target.Count; i++)
			{
				if (i < _items.Count && Same(_items[i], target[i]))
					continue;

				for (int j = i + 1; j < _items.Count; j++)
				{
					if (Same(_items[j], target[i]))
					{
						_items.RemoveAt(j);
						break;
					}
				}
				_items.Insert(i, target[i]);
			}

			while (_items.Count > target.Count)
				_items.RemoveAt(_items.Count - 1);
		}

		/// <summary>
		/// Same as <see cref="Update"/>.
		/// </summary>
		public void Refresh()
		{
			Update();
		}

		/// <summary>
		/// Same as <see cref="Update"/>: the order is part of every update.
		/// </summary>
		public void Sort()
		{
			Update();
		}

		private static bool Same(T x, T y)
		{
			return EqualityComparer<T>.Default.Equals(x, y);
		}

		private void WatchSourceItems()
		{
			var present = new HashSet<INotifyPropertyChanged>(_source.OfType<INotifyPropertyChanged>());

			foreach (var gone in _watchedItems.Where(item => !present.Contains(item)).ToList())
			{
				gone.PropertyChanged -= Item_PropertyChanged;
				_watchedItems.Remove(gone);
			}

			foreach (var item in present)
			{
				if (_watchedItems.Add(item))
					item.PropertyChanged += Item_PropertyChanged;
			}
		}

		private void Source_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			Update();
		}

		private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			Update();
		}
	}
}
