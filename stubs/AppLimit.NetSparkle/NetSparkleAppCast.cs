// Stand-in for AppLimit.NetSparkle.NetSparkleAppCast of the NetSparkle updater (no package of it is
// served): reads a Sparkle appcast, an RSS feed whose items carry an enclosure with the download URL
// and a sparkle:version.
using System.Linq;
using System.Xml.Linq;

namespace AppLimit.NetSparkle
{
	public class NetSparkleAppCast
	{
		private static readonly XNamespace SparkleNamespace = "http://www.andymatuschak.org/xml-namespaces/sparkle";

		private readonly string _castUrl;
		private readonly NetSparkleConfiguration _config;

		public NetSparkleAppCast(string castUrl, NetSparkleConfiguration config)
		{
			_castUrl = castUrl;
			_config = config;
		}

		/// <summary>
		/// The item with the highest version, or null when the appcast has no item with a version.
		/// </summary>
		public NetSparkleAppCastItem GetLatestVersion()
		{
			XDocument document = XDocument.Load(_castUrl);
			return document.Descendants("item")
				.Select(ReadItem)
				.Where(item => item.Version != null)
				.OrderByDescending(item => item)
				.FirstOrDefault();
		}

		private NetSparkleAppCastItem ReadItem(XElement item)
		{
			XElement enclosure = item.Element("enclosure");
			return new NetSparkleAppCastItem
				{
					AppName = _config.ApplicationName,
					AppVersionInstalled = _config.InstalledVersion,
					Title = (string) item.Element("title"),
					Version = (enclosure == null ? null : (string) enclosure.Attribute(SparkleNamespace + "version")) ?? (string) item.Element(SparkleNamespace + "version"),
					DownloadLink = enclosure == null ? null : (string) enclosure.Attribute("url"),
					ReleaseNotesLink = (string) item.Element(SparkleNamespace + "releaseNotesLink")
				};
		}
	}
}
