using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using AppLimit.NetSparkle;

namespace Snippets.Update
{
    /// <summary>
    /// Reads the appcast that the server (the sync server address of the settings) serves, once
    /// at start and then daily, and offers a newer version to the user.
    /// </summary>
    internal sealed class UpdateSourceService : UpdateSource
    {
        private const string APPLICATION_NAME = "Snippets";
        private const string APPCAST_FILE_NAME = "appcast.xml";
        // The sync client's server when the setting is empty (HttpTransport).
        private const string DEFAULT_SERVER_ADDRESS = "http://127.0.0.1:8770/";
        private static readonly TimeSpan CHECK_INTERVAL = TimeSpan.FromDays(1);

        private readonly string _appcastUrl;
        private AppInfo _appInfo;
        private Timer _timer;

        public UpdateSourceService()
        {
        }

        internal UpdateSourceService(string appcastUrl, AppInfo appInfo)
        {
            _appcastUrl = appcastUrl;
            _appInfo = appInfo;
        }

        public void Start()
        {
            _timer = new Timer(CheckInBackground, null, TimeSpan.Zero, CHECK_INTERVAL);
        }

        public void Stop()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }

        public bool CheckForUpdate(out NetSparkleAppCastItem item)
        {
            NetSparkleConfiguration config = new NetSparkleConfiguration(APPLICATION_NAME, GetAppInfo().GetProductVersionText());
            return new Sparkle(GetAppcastUrl()).IsUpdateRequired(config, out item);
        }

        /// <summary>
        /// Asks before the download link is opened in the browser.
        /// </summary>
        public void ShowDownload(NetSparkleAppCastItem item)
        {
            string question = string.Format("{0} {1} is available (this is {2}). Download it now?", APPLICATION_NAME, item.Version, GetAppInfo().GetProductVersionText());
            if (MessageBox.Show(question, APPLICATION_NAME, MessageBoxButton.YesNo, MessageBoxImage.Information) != MessageBoxResult.Yes)
            {
                return;
            }
            try
            {
                Process.Start(item.DownloadLink);
            }
            catch (Exception ex)
            {
                Logger.Error("Could not open the download {0}: {1}", item.DownloadLink, ex);
            }
        }

        /// <summary>
        /// A failed check is logged only; the next one runs at the next interval.
        /// </summary>
        private void CheckInBackground(object state)
        {
            try
            {
                NetSparkleAppCastItem item;
                if (CheckForUpdate(out item))
                {
                    ServiceLocator.CurrentApp().GetUiDispatcher().BeginInvoke(new Action(() => ShowDownload(item)));
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Update check failed: {0}", ex);
            }
        }

        private string GetAppcastUrl()
        {
            if (_appcastUrl != null)
            {
                return _appcastUrl;
            }
            string server = ServiceLocator.Resolve<SettingsStore>().SyncServerAddress;
            return new Uri(new Uri(string.IsNullOrEmpty(server) ? DEFAULT_SERVER_ADDRESS : server), APPCAST_FILE_NAME).ToString();
        }

        private AppInfo GetAppInfo()
        {
            if (_appInfo == null)
            {
                _appInfo = ServiceLocator.Resolve<AppInfo>();
            }
            return _appInfo;
        }
    }
}
