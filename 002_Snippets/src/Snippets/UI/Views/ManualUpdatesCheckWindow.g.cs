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
    public sealed class ManualUpdatesCheckWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        private BackgroundWorker _updateWorker;
        
        private bool _cancelled;
        
        
        #line 30 "..\..\..\UI\Views\ManualUpdatesCheckWindow.xaml"
        internal System.Windows.Forms.PictureBox _snippetIcon;
        
        #line default
        #line hidden
        
        
        #line 31 "..\..\..\UI\Views\ManualUpdatesCheckWindow.xaml"
        internal System.Windows.Controls.TextBlock StatusTextBlock;
        
        #line default
        #line hidden
        
        
        #line 33 "..\..\..\UI\Views\ManualUpdatesCheckWindow.xaml"
        internal System.Windows.Controls.Button ActionButton;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        /// <summary>
        /// ManualUpdatesCheckWindow Constructor
        /// </summary>
        public ManualUpdatesCheckWindow() {
            this.InitializeComponent();
        }
        
        private void ManualUpdatesCheckWindow_OnLoaded(object sender, System.Windows.RoutedEventArgs e) {
            var stream = System.Windows.Application.GetResourceStream(new Uri(@"UI/Assets/Images/applicationicon.ico", UriKind.Relative));
            if (stream != null)
            {
                var image = System.Drawing.Image.FromStream(stream.Stream);
                _snippetIcon.Image = image;
            }

            this.StatusTextBlock.Text = @"Поиск обновлений...";
            this.ActionButton.Content = @"Отмена";
            this._cancelled = false;

            _updateWorker = new BackgroundWorker();
            _updateWorker.DoWork += (o, args) => {
                var data = new UpdateCheckResult();
                NetSparkleAppCastItem item;
                data.IsUpdate = ServiceLocator.Resolve<UpdateSource>().DownloadUpdate(out item);
                data.Item = item;
                args.Result = data;
            };
            _updateWorker.RunWorkerCompleted += (o, args) => {
                this._snippetIcon.Visible = false;
                if (this._cancelled) return;

                if (args.Error != null)
                {
                    this.StatusTextBlock.Text = string.Format(@"Ошибка проверки обновлений.{0}Нет подключения к интернету.", args.Error.Message);
                    this.ActionButton.Content = @"Закрыть";
                    return;
                }

                var netData = (UpdateCheckResult)args.Result;
                if (netData.Item == null)
                {
                    this.StatusTextBlock.Text = @"Обновлений нет.";
                    this.ActionButton.Content = @"Закрыть";
                    return;
                }

                if (netData.IsUpdate)
                {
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
            Cancel();
            this.Close();
        }
        
        private void ManualUpdatesCheckWindow_OnClosed(object sender, System.EventArgs e) {
            this.Cancel();
        }
        
        private void Cancel() {
            if (_updateWorker.IsBusy) 
            {
                _cancelled = true;
                _updateWorker.Dispose();
            }
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Snippets;component/ui/views/manualupdatescheckwindow.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\UI\Views\ManualUpdatesCheckWindow.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.Loaded += new System.Windows.RoutedEventHandler(this.ManualUpdatesCheckWindow_OnLoaded);
            
            #line 28 "..\..\..\UI\Views\ManualUpdatesCheckWindow.xaml"
            this.Closed += new System.EventHandler(this.ManualUpdatesCheckWindow_OnClosed);
            
            #line default
            #line hidden
            return;
            case 2:
            
            #line 30 "..\..\..\UI\Views\ManualUpdatesCheckWindow.xaml"
            this._snippetIcon = ((System.Windows.Forms.PictureBox)(target));
            
            #line default
            #line hidden
            return;
            case 3:
            this.StatusTextBlock = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 4:
            this.ActionButton = ((System.Windows.Controls.Button)(target));
            
            #line 33 "..\..\..\UI\Views\ManualUpdatesCheckWindow.xaml"
            this.ActionButton.Click += new System.Windows.RoutedEventHandler(this.BtnClose_OnClick);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
        
        private sealed class UpdateCheckResult {
            public bool IsUpdate { get; set; }
            
            public NetSparkleAppCastItem Item { get; set; }
        }
    }
}
