using System;

/// <summary>
/// Conversions between stored (UTC) and shown (local) times. A time of unspecified kind counts
/// as local time: that is how the database hands stored times back (System.Data.SQLite turns a
/// stored UTC time into local time of unspecified kind).
/// </summary>
internal static class DateTimeUtils
{
	public static DateTime ToLocalTimeGuaranteed(DateTime value)
	{
		if (value.Kind == DateTimeKind.Utc)
			return value.ToLocalTime();
		return DateTime.SpecifyKind(value, DateTimeKind.Local);
	}

	public static DateTime? ToLocalTimeGuaranteed(DateTime? value)
	{
		return value.HasValue ? ToLocalTimeGuaranteed(value.Value) : (DateTime?)null;
	}

	public static DateTime ToUtcTimeGuaranteed(DateTime value)
	{
		if (value.Kind == DateTimeKind.Utc)
			return value;
		return DateTime.SpecifyKind(value, DateTimeKind.Local).ToUniversalTime();
	}

	public static DateTime? ToUtcTimeGuaranteed(DateTime? value)
	{
		return value.HasValue ? ToUtcTimeGuaranteed(value.Value) : (DateTime?)null;
	}

	/// <summary>
	/// A time read back from text, as local time.
	/// </summary>
	public static DateTime Normalize(DateTime value)
	{
		return ToLocalTimeGuaranteed(value);
	}
}
