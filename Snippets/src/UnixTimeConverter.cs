using System;

/// <summary>
/// Unix time (whole seconds since 1970-01-01 UTC) to and from DateTime. Times come back as local
/// times.
/// </summary>
internal static class UnixTimeConverter
{
	private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public static long ToUnixTime(DateTime value)
	{
		return (long)(DateTimeUtils.ToUtcTimeGuaranteed(value) - Epoch).TotalSeconds;
	}

	public static DateTime FromUnixTime(long value)
	{
		return Epoch.AddSeconds(value).ToLocalTime();
	}

	public static DateTime? FromNullableUnixTime(long? value)
	{
		return value.HasValue ? FromUnixTime(value.Value) : (DateTime?)null;
	}

	public static long? ToNullableUnixTime(DateTime? value)
	{
		return value.HasValue ? ToUnixTime(value.Value) : (long?)null;
	}
}
