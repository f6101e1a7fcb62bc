namespace Snippets.UI.Views {
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Forms;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;
    using AppLimit.NetSparkle;
    
    
    /// <summary>
    /// ManualUpdatesCheckWindow
    /// </summary>
    public sealed partial class ManualUpdatesCheckWindow : System.Windows.Window {
        
        private BackgroundWorker _updateWorker;
        
        private bool _cancelled;
        
        
        /// <summary>
        /// ManualUpdatesCheckWindow Constructor
        /// </summary>
        public ManualUpdatesCheckWindow() {
            this.InitializeComponent();
        }
        
        private void ManualUpdatesCheckWindow_OnLoaded(object sender, System.Windows.RoutedEventArgs e) {
            // If the icon resource is not found, the picture keeps whatever image it already had.
            var stream = System.Windows.Application.GetResourceStream(new Uri(@"UI/Assets/Images/applicationicon.ico", UriKind.Relative));
            if (stream != null)
            {
                _snippetIcon.Image = System.Drawing.Image.FromStream(stream.Stream);
            }

            this.StatusTextBlock.Text = @"Поиск обновлений...";
            this.ActionButton.Content = @"Отмена";
            // Resets the flag on every load, so an earlier cancel does not hide the new result.
            this._cancelled = false;

            _updateWorker = new BackgroundWorker();
            // Runs off the UI thread. The result travels through args.Result, and only the
            // completion handler touches controls.
            _updateWorker.DoWork += (o, args) => {
                var data = new UpdateCheckResult();
                NetSparkleAppCastItem item;
                data.IsUpdate = ServiceLocator.Resolve<UpdateSource>().CheckForUpdate(out item);
                data.Item = item;
                args.Result = data;
            };
            _updateWorker.RunWorkerCompleted += (o, args) => {
                // Hidden on every outcome, cancellation included.
                this._snippetIcon.Visible = false;
                // Set by Cancel once the window closes or the button is pressed; the result is
                // then ignored.
                if (this._cancelled) return;

                // When DoWork threw, reading args.Result would rethrow, so the error is checked
                // first.
                if (args.Error != null)
                {
                    this.StatusTextBlock.Text = string.Format(@"Ошибка проверки обновлений.{0}Нет подключения к интернету.", args.Error.Message);
                    this.ActionButton.Content = @"Закрыть";
                    return;
                }

                var netData = (UpdateCheckResult)args.Result;
                // No item counts as "no updates", whatever IsUpdate says.
                if (netData.Item == null)
                {
                    this.StatusTextBlock.Text = @"Обновлений нет.";
                    this.ActionButton.Content = @"Закрыть";
                    return;
                }

                if (netData.IsUpdate)
                {
                    // The window stays hidden while ShowDownload runs and closes after it returns.
                    Visibility = Visibility.Hidden;
                    ServiceLocator.Resolve<UpdateSource>().ShowDownload(netData.Item);
                    Close();
                }
                else
                {
                    this.StatusTextBlock.Text = string.Format(@"Обновлений нет. Текущая версия - {0}", ServiceLocator.Resolve<AppInfo>().Version);
                    this.ActionButton.Content = @"Закрыть";
                }
            };
            _updateWorker.RunWorkerAsync();
        }
        
        private void BtnClose_OnClick(object sender, System.Windows.RoutedEventArgs e) {
            // Cancel runs again from the Closed handler; a second call only sets the flag and
            // disposes once more.
            Cancel();
            this.Close();
        }
        
        private void ManualUpdatesCheckWindow_OnClosed(object sender, System.EventArgs e) {
            this.Cancel();
        }
        
        private void Cancel() {
            // Dispose on a BackgroundWorker does not stop DoWork; the flag alone keeps the
            // completion handler from acting.
            if (_updateWorker.IsBusy) 
            {
                _cancelled = true;
                _updateWorker.Dispose();
            }
        }
        
        private sealed class UpdateCheckResult {
            public bool IsUpdate { get; set; }
            
            public NetSparkleAppCastItem Item { get; set; }
        }
    }
}
