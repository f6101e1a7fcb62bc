// Stand-in for AppLimit.NetSparkle.NetSparkleConfiguration of the NetSparkle updater (no package of it
// is served): the application an update check is for.
namespace AppLimit.NetSparkle
{
	public class NetSparkleConfiguration
	{
		public NetSparkleConfiguration(string applicationName, string installedVersion)
		{
			ApplicationName = applicationName;
			InstalledVersion = installedVersion;
		}

		public string ApplicationName { get; private set; }

		public string InstalledVersion { get; private set; }
	}
}
