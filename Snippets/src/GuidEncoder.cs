using System;

/// <summary>
/// Keys for new entities.
/// </summary>
internal static class GuidEncoder
{
	/// <summary>
	/// A new GUID as 22 characters of URL-safe base64 (no padding).
	/// </summary>
	public static string NewEncodedGuid()
	{
		return Convert.ToBase64String(Guid.NewGuid().ToByteArray()).Substring(0, 22).Replace('/', '_').Replace('+', '-');
	}
}
