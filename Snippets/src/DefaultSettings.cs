using System;

/// <summary>
/// Values used where no setting is stored, and the fixed intervals of the sync and update timers.
/// </summary>
internal static class DefaultSettings
{
	/// <summary>
	/// Font of the code editor when none is stored or the stored one is not installed.
	/// </summary>
	public const string FontFamilyDefaultValue = "Consolas";

	public const string DefaultFontFamily = FontFamilyDefaultValue;

	/// <summary>
	/// One of the names the preferences window lists, so the stored default is always found there.
	/// </summary>
	public const string ThemeDefaultValue = "Default (Visual Studio 2010)";

	/// <summary>
	/// Wait between two runs of the sync queue while they succeed.
	/// </summary>
	public static readonly TimeSpan SyncInterval = TimeSpan.FromMinutes(1);

	/// <summary>
	/// Wait after the service asked to retry later.
	/// </summary>
	public static readonly TimeSpan RetryLaterDelay = TimeSpan.FromMinutes(5);

	/// <summary>
	/// The first failure waits this long; each further failure doubles the wait up to MaxRetryDelay.
	/// </summary>
	public static readonly TimeSpan FirstRetryDelay = TimeSpan.FromMinutes(1);

	public static readonly TimeSpan MaxRetryDelay = TimeSpan.FromMinutes(8);

	/// <summary>
	/// Period of the distributor update timer; a check runs on a tick only once a day.
	/// </summary>
	public const int UPDATE_TIMER_INTERVAL_MS = 60 * 60 * 1000;

	public static readonly TimeSpan NEW_DAY_TIMER_INTERVAL = TimeSpan.FromDays(1);
}
