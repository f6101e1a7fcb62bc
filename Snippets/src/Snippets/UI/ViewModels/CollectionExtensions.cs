using System.Collections.Generic;

namespace Snippets.UI.ViewModels
{
	/// <summary>
	/// Helpers that make bound lists show changes of their items.
	/// </summary>
	internal static class CollectionExtensions
	{
		/// <summary>
		/// Takes every item out of a writable list and puts it back at the same place, so that
		/// bound views read each item again. A read-only list is left as it is (its owner reports
		/// its changes, and its items report their own property changes).
		/// </summary>
		public static void Shuffle<T>(IList<T> list)
		{
			if (list.IsReadOnly)
				return;

			for (int i = 0; i < list.Count; i++)
			{
				var item = list[i];
				list.RemoveAt(i);
				list.Insert(i, item);
			}
		}

		/// <summary>
		/// Brings a filtered list in line with its source after items of the source changed.
		/// </summary>
		public static void ReportCollectionChanged<T>(FilteredCollection<T> list)
		{
			list.Update();
		}
	}
}
