using System;
using Snippets.UI.ViewModels.Domain;

/// <summary>
/// The search rule of the main window and the popup search.
/// </summary>
internal static class SnippetMatcher
{
	/// <summary>
	/// True when the search text (trimmed; case ignored) occurs in the snippet's name, comment or
	/// code. Blank search text matches every snippet.
	/// </summary>
	public static bool Matches(SnippetViewModel snippet, string searchText)
	{
		if (string.IsNullOrWhiteSpace(searchText))
			return true;

		var text = searchText.Trim();
		return Contains(snippet.Name, text) || Contains(snippet.Comment, text) || Contains(snippet.SourceCode, text);
	}

	private static bool Contains(string field, string text)
	{
		return field != null && field.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
	}
}
