using System;

namespace Snippets.Distributing
{
	/// <summary>
	/// The data of one snippet as an add-in receives it; copied by value into the add-in's AppDomain.
	/// </summary>
	[Serializable]
	public sealed class DistributedSnippet
	{
		public string Key { get; set; }
		public string Name { get; set; }
		public string Comment { get; set; }
		public string Author { get; set; }
		public string SourceCode { get; set; }

		/// <summary>
		/// The tab trigger that expands the snippet in the target.
		/// </summary>
		public string ExpanderTrigger { get; set; }

		public string HighlightKey { get; set; }
		public bool IsStarred { get; set; }
		public DateTime DateModified { get; set; }
	}
}
