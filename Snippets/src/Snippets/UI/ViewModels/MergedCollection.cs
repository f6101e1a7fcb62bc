using System.Collections;
using System.Collections.Generic;

namespace Snippets.UI.ViewModels
{
	/// <summary>
	/// A <see cref="CompositeList{T}"/> whose lists can be added and removed while it lives.
	/// </summary>
	public class MergedCollection<T> : CompositeList<T>
	{
		public MergedCollection(IList<T>[] parts)
			: base(new List<IEnumerable>(parts))
		{
		}

		public void Add(IList<T> part)
		{
			AddPart(part);
		}

		public void Remove(IList<T> part)
		{
			RemovePart(part);
		}
	}
}
