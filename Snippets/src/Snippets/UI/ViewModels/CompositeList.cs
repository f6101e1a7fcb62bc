using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Snippets.UI.ViewModels
{
	/// <summary>
	/// Live read-only list of the items of several lists, one after the other in the order the
	/// lists were given. It follows the parts' collection changes. Dispose drops the subscriptions.
	/// </summary>
	public class CompositeList<T> : FilteredCollection<T>
	{
		private readonly List<IEnumerable> _parts;

		public CompositeList(params IList[] parts)
			: this(new List<IEnumerable>(parts))
		{
		}

		protected CompositeList(List<IEnumerable> parts)
			: base(parts.SelectMany(part => part.Cast<T>()), item => true)
		{
			_parts = parts;
			foreach (var part in _parts)
				Watch(part);
		}

		public override void Dispose()
		{
			foreach (var part in _parts)
				Unwatch(part);
			base.Dispose();
		}

		protected void AddPart(IEnumerable part)
		{
			_parts.Add(part);
			Watch(part);
			Update();
		}

		protected void RemovePart(IEnumerable part)
		{
			if (!_parts.Remove(part))
				return;
			Unwatch(part);
			Update();
		}

		private void Watch(IEnumerable part)
		{
			var observable = part as INotifyCollectionChanged;
			if (observable != null)
				observable.CollectionChanged += Part_CollectionChanged;
		}

		private void Unwatch(IEnumerable part)
		{
			var observable = part as INotifyCollectionChanged;
			if (observable != null)
				observable.CollectionChanged -= Part_CollectionChanged;
		}

		private void Part_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			Update();
		}
	}
}
