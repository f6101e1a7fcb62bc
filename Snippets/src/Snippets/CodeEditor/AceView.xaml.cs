/*
 * A WPF control that hosts the Ace code editor inside a CefSharp browser and keeps it in step with
 * a bound snippet view model. The constructor rewrites the embedded editor page's path
 * placeholders into file URIs and writes the page to a temp file. When the browser reports it is
 * initialized, the page is loaded; the load-completed event then sets a ManualResetEvent that a
 * worker task waits on. That task then dispatches InitAceEditor to the UI thread, which pushes the
 * snippet, lock state, theme, mode and font size into the editor and sets pageIsReady. Until that
 * flag is set, property-change handlers ignore updates. Edits flow back to the view model when the
 * browser loses focus.
 */
using CefSharp;
using CefSharp.Wpf;
using Snippets.Base;
using Snippets.UI.ViewModels.Domain;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Snippets.CodeEditor
{
    public sealed partial class AceView : UserControl, IDisposable
    {
        #region Dependency Properties

        /// <summary>
        /// Editor read-only flag. InitAceEditor first applies this flag, then the snippet's
        /// IsLocked when a snippet is bound. Both call editor.setReadOnly, so the later call
        /// decides the state.
        /// </summary>
        public static readonly DependencyProperty ReadOnlyProperty =
                DependencyProperty.Register("IsCompactMode",
                                            typeof(bool),
                                            typeof(AceView),
                                            new FrameworkPropertyMetadata(default(bool), new PropertyChangedCallback(OnReadOnlyPropertyChanged)));

        public bool GetReadOnly()
        {
            return (bool)GetValue(ReadOnlyProperty);
        }

        public void SetReadOnly(bool value)
        {
            SetValue(ReadOnlyProperty, value);
        }

        /// <summary>
        /// Theme name passed to editor.setTheme. It defaults to an empty string and is applied only
        /// after the page is ready.
        /// </summary>
        public static readonly DependencyProperty ThemeProperty
            = DependencyProperty.Register("Theme", typeof(string), typeof(AceView), new PropertyMetadata(string.Empty, ThemeChanged));

        public string Theme
        {
            get { return (string)this.GetValue(ThemeProperty); }
            set { this.SetValue(ThemeProperty, value); }
        }

        /// <summary>
        /// Registered as SnippetModel, matching the CLR accessor below.
        /// </summary>
        public static readonly DependencyProperty SnippetProperty
            = DependencyProperty.Register("SnippetModel", typeof(SnippetViewModel), typeof(AceView), new PropertyMetadata(default(SnippetViewModel), ChangedSnippetModel));

        public SnippetViewModel GetSnippet()
        {
            return (SnippetViewModel)this.GetValue(SnippetProperty);
        }

        public void SetSnippet(SnippetViewModel value)
        {
            this.SetValue(SnippetProperty, value);
        }

        /// <summary>
        /// Accessor under the registered name, so XAML can bind the snippet.
        /// </summary>
        public SnippetViewModel SnippetModel
        {
            get { return GetSnippet(); }
            set { SetSnippet(value); }
        }

        /// <summary>
        /// Changes made before the page is ready are dropped here. InitAceEditor reads the current
        /// value later, so none are lost.
        /// </summary>
        private static void OnReadOnlyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ace = d as AceView;

            if (ace == null || !ace.pageIsReady)
                return;

            ace.SetLockStateTo((bool)e.NewValue);
        }

        /// <summary>
        /// Wired to FontSize through the metadata override in the static constructor. Changes made
        /// before the page is ready are applied later by InitAceEditor.
        /// </summary>
        private static void OnFontSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var me = d as AceView;

            if (me == null)
                return;

            if (!me.pageIsReady)
                return;

            me.SetFontSizeInEditorTo((double) e.NewValue);
        }

        #endregion

        /// <summary>
        /// Maps highlight keys to Ace mode names; for example "js" becomes the mode
        /// "ace/mode/javascript". Several keys share one mode, as "c", "c++" and "cpp" do for
        /// c_cpp. Lookups use the indexer with the default case-sensitive comparer, so a key
        /// missing from this table throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<string, string> languages = new Dictionary<string, string>
                                                  {
                                                      { "c#", "csharp" },
                                                      { "html", "html" },
                                                      { "css", "css" },
                                                      { "c" , "c_cpp" },
                                                      { "c++" , "c_cpp" },
                                                      { "c_cpp" , "c_cpp" },
                                                      { "cpp" , "c_cpp" },
                                                      { "dart" , "dart" },
                                                      { "javascript", "javascript" },
                                                      { "js", "javascript" },
                                                      { "jsx", "jsx" },
                                                      { "json", "json" },
                                                      { "mssql", "sqlserver" },
                                                      { "objc", "objectivec" },
                                                      { "pascal", "pascal" },
                                                      { "objectivec", "objectivec" },
                                                      { "objective_c", "objectivec" },
                                                      { "objective c", "objectivec" },
                                                      { "php", "php" },
                                                      { "python", "python" },
                                                      { "r", "r" },
                                                      { "java", "java" },
                                                      { "ruby", "ruby" },
                                                      { "ini", "ini" },
                                                      { "text", "text" },
                                                      { "sql", "sql" },
                                                      { "swift", "swift" },
                                                      { "typescript", "typescript" },
                                                      { "vb.net", "vbnet" }, 
                                                      { "csv", "csv" },
                                                      { "asciidoc", "asciidoc" },
                                                      { "less", "less" },
                                                      { "d", "d" },
                                                      { "haml", "haml" },
                                                      { "coffee", "coffee" },
                                                      { "razor", "razor" },
                                                      { "scss", "scss" },
                                                      { "markdown", "markdown" },
                                                      { "tex", "tex" },
                                                      { "yaml", "yaml" },
                                                      { "ceylon", "ceylon" },
                                                      { "clojure", "clojure" },
                                                      { "dockerfile", "dockerfile" },
                                                      { "go", "go" },
                                                      { "groovy", "groovy" },
                                                      { "handlebars", "handlebars" },
                                                      { "jade", "jade" },
                                                      { "makefile", "makefile" },
                                                      { "nix", "nix" },
                                                      { "perl", "perl" }
                                                  };

        #region Fields

        /// <summary>
        /// Unsignaled until the editor page has loaded. It is only set, never reset, and it
        /// releases WaitForEditorAndInitialize.
        /// </summary>
        private readonly ManualResetEvent cefSharpLoadedEvent;

        // set once the editor has been initialized
        private bool pageIsReady;
        /// <summary>
        /// Path of the rewritten editor page in the temp folder. It stays null if the template
        /// resource is missing; LoadEditorPage then does nothing.
        /// </summary>
        private string tempFile;

        /// <summary>
        /// Field copy of the bound snippet; the control is subscribed to this object's
        /// PropertyChanged event.
        /// </summary>
        private Snippets.UI.ViewModels.Domain.SnippetViewModel viewModel;

        // used to determine wether the source code editor contents changed due
        // to our manupulation or manually by the user
        private bool updatingSourceCode;

        /// <summary>
        /// Vertical device scale read in OnInitializePage. It is used to enlarge the editor font
        /// size to offset the browser's layout shrink.
        /// </summary>
        private double _defaultZoom;

        #endregion

        #region Constructors

        /// <summary>
        /// Applies to every AceView, so FontSize changes, including inherited ones, reach
        /// OnFontSizeChanged.
        /// </summary>
        static AceView()
        {
            Control.FontSizeProperty.OverrideMetadata(typeof(AceView), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnFontSizeChanged)));
        }

        /// <summary>
        /// CEF is initialized by each new instance. A failure is only logged, and construction
        /// continues. The temp page is written here, before the control is loaded.
        /// </summary>
        public AceView()
        {
            var cefSharpSettings = new CefSharp.Settings
                                    {
                                        PackLoadingDisabled = true
                                    };
            if (!CefSharp.CEF.Initialize(cefSharpSettings))
            {
                // Handle Error
                Logger.DebugText("Cef Initialization failed!");
            }

            cefSharpLoadedEvent = new ManualResetEvent(false);

            // init visual components
            this.InitializeComponent();

            this.Loaded += OnInitializePage;

            this.LoadTemplate();
        }

        #endregion

        #region UserControl Event Handlers

        /// <summary>
        /// The old snippet is unsubscribed first, so its changes stop reaching the editor. A null
        /// new value leaves the editor showing the previous content.
        /// </summary>
        private static void ChangedSnippetModel(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ace = d as AceView;

            if (ace == null)
                return;

            ace.UnregisterFromOldSnippetModel();

            ace.viewModel = e.NewValue as SnippetViewModel;

            if (ace.viewModel == null)
                return;

            // track changes
            ace.RegisterOnNewSnippetModel();

            if (!ace.pageIsReady)
                return;

            // push source updates through to the editor component
            ace.ApplySnippetModelToEditor();

            // apply lock state
            ace.ApplyLockStateToCode();
        }

        private static void ThemeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var ace = sender as AceView;
            if (ace == null)
                return;

            if (!ace.pageIsReady)
                return;

            ace.SetThemeTo((string)e.NewValue);
        }

        /// <summary>
        /// TransformToDevice holds the device scale factors; for example, 1.25 at 120 dpi gives a
        /// ScaleTransform of 0.8 on each axis. A zero factor is treated as 1 to avoid division by
        /// zero. Waiting for the page runs on a task so the UI thread stays free.
        /// </summary>
        private void OnInitializePage(object sender, RoutedEventArgs e)
        {
            // HACK NOTE: since WPF uses device-independent-pixls, the app always suspends on a 
            // default display size of 96dpi. So browsers always think they are on a 96dpi
            // display as well. Cef3 does not support auto-detection of these situations, so
            // we do it ourself and fool them by setting a scaling transformation to the 
            // hexosting window.
            PresentationSource source = PresentationSource.FromVisual(Application.Current.MainWindow);

            // https://msdn.microsoft.com/de-de/library/windows/desktop/dd145136.aspx
            Matrix transform = source.CompositionTarget.TransformToDevice;

            double m11 = transform.M11; // dpi horizontal
            _defaultZoom = transform.M22; // dpi vertical

            this.webView.LayoutTransform = new ScaleTransform(m11 == 0 ? 1 : 1 / m11,
                                                              _defaultZoom == 0 ? 1 : 1 / _defaultZoom);

            Task.Factory.StartNew(WaitForEditorAndInitialize);
        }

        private void OnBrowserLoaded(object o, PropertyChangedEventArgs e)
        {
            // on egg and chicken problem, do not just subscribe once -- 
            // the request could perform "too early" and throw an exception due to an not loaded
            // cef browser
            if (e.PropertyName != "IsBrowserInitialized" || !this.webView.IsBrowserInitialized)
                return;

            // unsubscribe, we don't need this anymore
            this.webView.PropertyChanged -= this.OnBrowserLoaded;

            // now we wait for the editor loaded event
            this.webView.LoadCompleted += this.OnEditorLoaded;

            // load the editor page
            Task.Factory.StartNew(LoadEditorPage);
        }

        /// <summary>
        /// Unsubscribes so that later page loads do not signal again, then releases the waiting
        /// task.
        /// </summary>
        private void OnEditorLoaded(object o, CefSharp.LoadCompletedEventArgs e)
        {
            this.webView.LoadCompleted -= this.OnEditorLoaded;
            this.cefSharpLoadedEvent.Set();
        }

        /// <summary>
        /// Runs on the UI thread through the dispatcher, so each Thread.Sleep blocks the UI thread,
        /// about 700 ms in total. Because pageIsReady is set in finally, later property changes are
        /// applied even if a step here failed.
        /// </summary>
        private void InitAceEditor()
        {
            try
            {
                // Apply Model
                ApplySnippetModelToEditor();

                // We need to sleep here, as the editor doesn't seem to be ready yet
                Thread.Sleep(500);
                SetLockStateTo(GetReadOnly());

                // and now that's it, bring on the theme
                Thread.Sleep(50);
                SetThemeTo(this.Theme);

                // bring on the hightlight mode
                Thread.Sleep(50);
                // With no snippet bound yet there is no mode to set; the lock state and font size
                // below are still applied. An unmapped key throws here. That is caught below, and
                // the remaining steps are skipped.
                if (viewModel != null)
                    SetHighlightTo(languages[viewModel.Highlight.Key]);

                // and here we need to sleep as well...
                Thread.Sleep(50);
                ApplyLockStateToCode();

                // Sleep again
                Thread.Sleep(50);
                SetFontSizeInEditorTo(this.FontSize);
            }
            catch (Exception x)
            {
                Logger.DebugText(x);
            }
            finally
            {
                pageIsReady = true;
            }
        }

        /// <summary>
        /// Reads the embedded page and replaces three placeholders with file URIs: one for the
        /// distributor folder next to this assembly, and one each for the user's JavaScript and C#
        /// redist folders.
        /// </summary>
        private void LoadTemplate()
        {
            string templateContents;
            using (Stream stream = ServiceLocator.Resolve<EmbeddedResources>().GetResourceStream("Snippets.CodeEditor.Ace.Index.html")) 
            {
                // Without the page the editor stays empty; the control itself must still load.
                if (stream == null)
                {
                    Logger.Error("Code editor page Snippets.CodeEditor.Ace.Index.html is missing.");
                    return;
                }
                StreamReader reader = new StreamReader(stream);
                templateContents = reader.ReadToEnd();
            }

            {
                Uri snippetsAssemblyPath = new Uri(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), IO.DISTRIBUTOR_RESOURCE_FOLDER_NAME));

                templateContents = templateContents.Replace("snippets://path/", snippetsAssemblyPath.AbsoluteUri)
                                                   .Replace("snippets-jspath/",
                                                            new Uri(ServiceLocator.Resolve<IAppPaths>().GetUserRedistJavaScriptFolder()).AbsoluteUri)
                                                   .Replace("snippets-cspath/",
                                                            new Uri(ServiceLocator.Resolve<IAppPaths>().GetUserRedistCSharpFolder()).AbsoluteUri);

                // A GUID file name keeps the pages of several editor instances apart; Dispose
                // deletes the file.
                this.tempFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".html");

                File.WriteAllText(this.tempFile, templateContents);
            }
        }

        #endregion

        #region SnippetModel Event Handlers

        private void RegisterOnNewSnippetModel()
        {
            this.viewModel.PropertyChanged += OnSnippetModelPropertyChanged;
        }

        private void UnregisterFromOldSnippetModel()
        {
            if (this.viewModel != null)
                this.viewModel.PropertyChanged -= OnSnippetModelPropertyChanged;
        }

        /// <summary>
        /// Handles only SourceCode, IsLocked and Highlight. SourceCode is skipped while
        /// updatingSourceCode is set, so code just read from the editor is not written back into
        /// it. An unmapped Highlight key throws here.
        /// </summary>
        private void OnSnippetModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!this.pageIsReady)
                return;

            if (e.PropertyName == "SourceCode" && !this.updatingSourceCode)
                this.ApplySnippetModelToEditor();

            else if (e.PropertyName == "IsLocked")
                this.ApplyLockStateToCode();

            else if (e.PropertyName == "Highlight")
                this.SetHighlightTo(languages[this.viewModel.Highlight.Key]);
        }

        #endregion

        public void FocusEditor()
        {
            this.webView.Focus();
        }

        /// <summary>
        /// Forwards keyboard focus from the WPF element into the Ace editor.
        /// </summary>
        private void OnBrowserGotFocus(object sender, RoutedEventArgs e)
        {
            this.webView.EvaluateScript("editor.focus()");
        }

        private void OnBrowserLostFocus(object sender, RoutedEventArgs e)
        {
            if (viewModel == null)
                return;

            // update model to share changes with other labels as well
            updatingSourceCode = true;
            // The flag is reset even if GetSourceCode throws, so later SourceCode changes still
            // reach the editor.
            try
            {
                var sourceCode = GetSourceCode();
                // No code from the editor (the page gave no string) leaves the snippet's own code.
                if (sourceCode != null)
                    viewModel.SourceCode = sourceCode;
            }
            finally
            {
                updatingSourceCode = false;
            }
        }

        /// <summary>
        /// Undo, redo, cut and paste are enabled only for unlocked snippets. Copy is always
        /// available.
        /// </summary>
        private void UpdateContextMenuEntries()
        {
            if (this.viewModel == null)
                return;

            this.undoMenuItem.IsEnabled = !this.viewModel.IsLocked;
            this.redoMenuItem.IsEnabled = !this.viewModel.IsLocked;
            cutMenuItem.IsEnabled = !viewModel.IsLocked;
            copyMenuItem.IsEnabled = true;
            pasteMenuItem.IsEnabled = !viewModel.IsLocked;
        }

        private void Undo(object sender, RoutedEventArgs e)
        {
            webView.EvaluateScript("editor.undo()");
        }

        private void Redo(object sender, RoutedEventArgs e)
        {
            webView.EvaluateScript("editor.redo()");
        }

        private void CutTextFromEditor(object sender, RoutedEventArgs e)
        {
            webView.Cut();
        }

        private void CopyTextToClipboard(object sender, RoutedEventArgs e)
        {
            webView.Copy();
        }

        private void PasteTextToEditor(object sender, RoutedEventArgs e)
        {
            webView.Paste();
        }

        #region JavaScript interaction

        private String GetFontSizeApplicationToEditorAssignmentString(double setFontSizeTo)
        {
            // Font size is multiplied by the vertical scale to undo the view's layout shrink. For
            // example, 12 at 1.25 scale becomes 15. The result is formatted with the invariant
            // culture, so the script always gets a decimal point.
            return String.Format(CultureInfo.InvariantCulture, "editor.setFontSize({0});", setFontSizeTo * _defaultZoom);
        }

        private void SetFontSizeInEditorTo(double fontSize)
        {
            webView.EvaluateScript(GetFontSizeApplicationToEditorAssignmentString(fontSize));
        }

        /// <summary>
        /// bool.ToString gives "True" or "False", and ToLower turns that into a JavaScript literal,
        /// so this yields editor.setReadOnly(true); for a locked snippet.
        /// </summary>
        private string GetLockStateAssignmentString()
        {
            return string.Format("editor.setReadOnly({0});", viewModel.IsLocked.ToString().ToLower());
        }

        private void ApplyLockStateToCode()
        {
            if (viewModel == null)
                return;

            webView.EvaluateScript(GetLockStateAssignmentString());
            UpdateContextMenuEntries();
        }

        private string GetLockStateAssignmentStringForEditor(bool lockState)
        {
            return String.Format("editor.setReadOnly({0});", lockState.ToString().ToLower());
        }

        private void SetLockStateTo(bool lockState)
        {
            webView.EvaluateScript(GetLockStateAssignmentStringForEditor(lockState));
        }

        /// <summary>
        /// For example, "csharp" gives editor.session.setMode("ace/mode/csharp");.
        /// </summary>
        private String GetHighlightAssignmentString(string targetObjectHighlight)
        {
            return String.Format("editor.session.setMode(\"ace/mode/{0}\");", targetObjectHighlight);
        }

        private void SetHighlightTo(string targetObjectHighlight)
        {
            webView.EvaluateScript(GetHighlightAssignmentString(targetObjectHighlight));
        }
        
        /// <summary>
        /// The theme name is placed inside a double-quoted JavaScript string.
        /// </summary>
        private String GetThemeAssignmentString(String targetObjectThemeName)
        {
            return String.Format(@"editor.setTheme(""{0}"");", targetObjectThemeName);
        }

        private void SetThemeTo(String targetObjectThemeName)
        {
            webView.EvaluateScript(GetThemeAssignmentString(targetObjectThemeName));
        }

        private string GetModelAssignmentString()
        {
            // Only the source code is JSON-escaped; ToJsonString strips the quotes, so all three
            // arguments are quoted here to form JavaScript string literals.
            return string.Format("contentEditingColibri.createEditorPerSnippetKeyWithSnippetValue(\"{0}\", \"{1}\", \"{2}\");", viewModel.Key, JsonStringSerializer.ToJsonString(viewModel.SourceCode), languages[viewModel.Highlight.Key]);
        }

        private void ApplySnippetModelToEditor()
        {
            if (viewModel == null)
                return;

            webView.EvaluateScript(GetModelAssignmentString());
        }

        /// <summary>
        /// A result that is not a string, including null, comes back as null because of the as
        /// cast. The lost-focus handler skips null values.
        /// </summary>
        private string GetSourceCode()
        {
            return webView.EvaluateScript("editor.getValue();") as string;
        }

        #endregion

        #region IDisposable Implementation

        /// <summary>
        /// Unsubscribes from the snippet, disposes the browser and deletes the temp page. With no
        /// temp page the path is null, and File.Exists returns false. Errors while deleting are
        /// ignored.
        /// </summary>
        public void Dispose()
        {
            UnregisterFromOldSnippetModel();
            this.webView.Dispose();

            try
            {
                if (File.Exists(this.tempFile))
                    File.Delete(this.tempFile);
            }
            catch { }
        }

        #endregion
        
        /// <summary>
        /// Runs on a worker task and blocks until the page has loaded. InitAceEditor is then queued
        /// on the control's dispatcher, because it reads dependency properties and must run on the
        /// UI thread.
        /// </summary>
        private void WaitForEditorAndInitialize()
        {
            cefSharpLoadedEvent.WaitOne();

            Dispatcher.BeginInvoke((Action)InitAceEditor);
        }

        /// <summary>
        /// Called on a worker task from OnBrowserLoaded; does nothing when no temp page was
        /// written.
        /// </summary>
        private void LoadEditorPage()
        {
            if (tempFile == null)
                return;
            webView.Load(tempFile);
        }
    }
}
