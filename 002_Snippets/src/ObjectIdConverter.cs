using System;
using System.Text;

/// <summary>
/// Text to and from base64 (UTF-8). Null stays null.
/// </summary>
internal static class ObjectIdConverter
{
	public static string ToBase64(string value)
	{
		return value == null ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
	}

	/// <summary>
	/// The reverse of ToBase64.
	/// </summary>
	public static string bag(string value)
	{
		return value == null ? null : Encoding.UTF8.GetString(Convert.FromBase64String(value));
	}
}
