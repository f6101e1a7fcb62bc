using System.IO;

internal static class PathProvider
{
	/// <summary>
	/// A new empty file in the user's temporary folder.
	/// </summary>
	public static string GetTempFile()
	{
		return Path.GetTempFileName();
	}
}
