// Stand-in for AppLimit.NetSparkle.Sparkle of the NetSparkle updater (no package of it is served): the
// update check. It reads the appcast at its URL and compares the newest version there with the
// installed one.
namespace AppLimit.NetSparkle
{
	public class Sparkle
	{
		private readonly string _appcastUrl;

		public Sparkle(string appcastUrl)
		{
			_appcastUrl = appcastUrl;
		}

		/// <summary>
		/// True when the appcast offers a version newer than the installed one. latestVersion is the
		/// appcast's newest item, or null when it has none.
		/// </summary>
		public bool IsUpdateRequired(NetSparkleConfiguration config, out NetSparkleAppCastItem latestVersion)
		{
			latestVersion = new NetSparkleAppCast(_appcastUrl, config).GetLatestVersion();
			return latestVersion != null && latestVersion.CompareTo(config.InstalledVersion) > 0;
		}
	}
}
