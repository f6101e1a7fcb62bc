using System;
using System.Text;

/// <summary>
/// Text from base64 (UTF-8). Null stays null.
/// </summary>
internal static class ObjectIdConverter
{
	public static string bag(string value)
	{
		return value == null ? null : Encoding.UTF8.GetString(Convert.FromBase64String(value));
	}
}
