using System;
using Snippets.Storage.Entities.Models;

internal sealed class EntityFactory
{
	public EntityFactory()
	{
	}

	/// <summary>
	/// A new snippet gets a fresh key, empty source, and matching added and modified times.
	/// </summary>
	public static Snippet CreateSnippet(string highlightKey)
	{
		var currentDate = DateTime.Now;
		var snippet = new Snippet
			{
				Key = GuidEncoder.NewEncodedGuid(),
				SourceCode = string.Empty,
				DateAdded = currentDate,
				DateModified = currentDate,
				HighlightKey = highlightKey
			};
		return snippet;
	}

	public static SidebarItem CreateSidebarItem()
	{
		var item = new SidebarItem
			{
				Key = GuidEncoder.NewEncodedGuid()
			};
		return item;
	}

	public static Label CreateLabel()
	{
		var label = new Label
			{
				Key = GuidEncoder.NewEncodedGuid()
			};
		return label;
	}
}
