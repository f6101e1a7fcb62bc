/*
 * Builds new Snippet, SidebarItem and Label entities, each keyed by a fresh encoded GUID; a
 * snippet's added and modified dates share one DateTime.Now reading, so they start equal.
 */
using System;
using Snippets.Storage.Entities.Models;

internal sealed class EntityFactory
{
	public EntityFactory()
	{
	}

	public static Snippet CreateSnippet(string highlightKey)
	{
		var currentDate = DateTime.Now;
		return new Snippet
			{
				Key = GuidEncoder.NewEncodedGuid(),
				SourceCode = string.Empty,
				DateAdded = currentDate,
				DateModified = currentDate,
				HighlightKey = highlightKey
			};
	}

	public static SidebarItem CreateSidebarItem()
	{
		return new SidebarItem
			{
				Key = GuidEncoder.NewEncodedGuid()
			};
	}

	public static Label CreateLabel()
	{
		return new Label
			{
				Key = GuidEncoder.NewEncodedGuid()
			};
	}
}
