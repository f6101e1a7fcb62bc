// Stand-in for AppLimit.NetSparkle.NetSparkleAppCastItem of the NetSparkle updater (no package of it is
// served): one version offered by an appcast, ordered by its version number.
using System;

namespace AppLimit.NetSparkle
{
	public class NetSparkleAppCastItem : IComparable<NetSparkleAppCastItem>
	{
		public string AppName { get; set; }
		public string AppVersionInstalled { get; set; }
		public string Title { get; set; }
		public string Version { get; set; }
		public string DownloadLink { get; set; }
		public string ReleaseNotesLink { get; set; }

		public int CompareTo(NetSparkleAppCastItem other)
		{
			return other == null ? 1 : CompareTo(other.Version);
		}

		/// <summary>
		/// Compares with a version text; a text that is no version counts as 0.0.
		/// </summary>
		public int CompareTo(string version)
		{
			return Parse(Version).CompareTo(Parse(version));
		}

		private static System.Version Parse(string version)
		{
			System.Version result;
			return System.Version.TryParse(version, out result) ? result : new System.Version(0, 0);
		}
	}
}
