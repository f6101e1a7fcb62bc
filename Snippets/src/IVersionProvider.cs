using System;

/// <summary>
/// The version the user database was last stamped with.
/// </summary>
internal abstract class IVersionProvider
{
	public abstract Version GetVersion();

	public abstract string GetVersionText();

	/// <summary>
	/// The text a version is stored as; it parses back with new Version(text).
	/// </summary>
	public static string FormatVersion(Version version)
	{
		return version.ToString();
	}
}
