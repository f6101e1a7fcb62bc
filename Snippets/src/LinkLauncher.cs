using System;
using System.Diagnostics;

/// <summary>
/// Opens links and files with the program the system associates with them.
/// </summary>
internal static class LinkLauncher
{
	/// <summary>
	/// Opens the target (a web address or a file path). Blank targets are ignored; a failure is
	/// only logged.
	/// </summary>
	public static void Launch(string target)
	{
		if (string.IsNullOrWhiteSpace(target))
			return;

		try
		{
			Process.Start(new ProcessStartInfo(target.Trim()) { UseShellExecute = true });
		}
		catch (Exception e)
		{
			Logger.Error("Could not open {0}: {1}", target, e);
		}
	}

	/// <summary>
	/// Opens a web address in the browser; same rules as <see cref="Launch"/>.
	/// </summary>
	public static void OpenBrowser(string uri)
	{
		Launch(uri);
	}
}
