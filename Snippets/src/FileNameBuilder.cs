using System.IO;
using System.Linq;
using Snippets.Base;
using Snippets.Storage.Entities.Models;

/// <summary>
/// File names for exported snippets.
/// </summary>
internal static class FileNameBuilder
{
	/// <summary>
	/// The snippet's name made fit for a file name (the nameless-snippet text when it has none),
	/// with the highlight's file type as extension when the highlight names one.
	/// </summary>
	public static string GetSuggestedExportFileNameFromSnippetName(string name, Highlight highlight)
	{
		var fileName = ProcessExportFileName(name);
		if (string.IsNullOrEmpty(fileName))
			fileName = ProcessExportFileName(StringConsts.NAMELESS_SNIPPET);

		var extension = highlight == null ? null : highlight.MainFileType;
		if (string.IsNullOrWhiteSpace(extension))
			return fileName;
		return fileName + "." + extension.Trim().TrimStart('.');
	}

	/// <summary>
	/// Replaces every character a file name cannot hold with '_' and trims the result; null stays
	/// null.
	/// </summary>
	public static string ProcessExportFileName(string fileName)
	{
		if (fileName == null)
			return null;

		var invalid = Path.GetInvalidFileNameChars();
		return new string(fileName.Select(c => invalid.Contains(c) ? '_' : c).ToArray()).Trim();
	}
}
