using System.IO;
using System.Text;
using Snippets.Storage.Entities.Models;

/// <summary>
/// Writes snippets to files.
/// </summary>
internal static class FilesService
{
	/// <summary>
	/// Writes the snippet's code to the file (UTF-8), replacing what the file held. Failures are
	/// thrown to the caller.
	/// </summary>
	public static void ExportToFile(Snippet snippet, string path)
	{
		File.WriteAllText(path, snippet.SourceCode ?? string.Empty, Encoding.UTF8);
	}
}
