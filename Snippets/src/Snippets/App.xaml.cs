/*
 * Starts the WPF application and shuts it down. OnStartup registers the service implementations
 * with ServiceLocator and runs two background tasks: one copies distributor files into the user's
 * redist folders, the other opens the data store and loads settings, sync and links. While those
 * run, it creates the main window, then waits for both tasks before it builds the view model,
 * shows the window and starts the services. Known startup exceptions end the process after a
 * dialog. OnExit runs the registered exit handlers, then stops and disposes the services. Exit
 * handlers are kept in one multicast delegate that is updated without locks.
 */
using Snippets.Base;
using Snippets.Common;
using Snippets.Database;
using Snippets.Update;
using Snippets.UI.ViewModels;
using Snippets.UI.Views;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Microsoft.WindowsAPICodePack.Taskbar;
using Snippets.Distributing;

namespace Snippets
{
    /// <summary>
    /// Application object. The window handle, main view model and UI dispatcher are filled in
    /// during OnStartup and read by other code through the public getters.
    /// </summary>
    public sealed class App : Application
    {
        /// <summary>
        /// Multicast delegate of the exit callbacks; it is null while none are registered.
        /// RaiseExitHandlers invokes it as the first step of OnExit.
        /// </summary>
        private Action mExitHandlers;

        /// <summary>
        /// IntPtr.Zero until OnStartup has shown the main window and taken its handle.
        /// </summary>
        private IntPtr mMainWindowHandle;
        private MainWindowViewModel mMainWindowViewModel;
        /// <summary>
        /// Set twice during startup: first to the startup thread's dispatcher before the window
        /// exists, then to the main window's dispatcher once the window is shown.
        /// </summary>
        private Dispatcher mUiDispatcher;

        public IntPtr GetMainWindowHandle()
        {
            return mMainWindowHandle;
        }

        private void SetMainWindowHandle(IntPtr handle)
        {
            mMainWindowHandle = handle;
        }

        public MainWindowViewModel GetMainViewModel()
        {
            return mMainWindowViewModel;
        }

        private void SetMainViewModel(MainWindowViewModel viewModel)
        {
            mMainWindowViewModel = viewModel;
        }

        public Dispatcher GetUiDispatcher()
        {
            return mUiDispatcher;
        }

        private void SetUiDispatcher(Dispatcher dispatcher)
        {
            mUiDispatcher = dispatcher;
        }

        /// <summary>
        /// Lock-free add. The new delegate is built from a snapshot, and CompareExchange stores it
        /// only if the field still holds that snapshot. If two threads add at once, the loser sees
        /// the winner's delegate, rebuilds from it and retries, so neither handler is lost.
        /// </summary>
        public void AddExitHandler(Action action)
        {
            Action original = mExitHandlers;
            Action comparison;
            do
            {
                comparison = original;
                Action updated = (Action)Delegate.Combine(comparison, action);
                original = Interlocked.CompareExchange(ref mExitHandlers, updated, comparison);
            } while (original != comparison);
        }

        /// <summary>
        /// Same compare-and-retry loop as AddExitHandler. Removing a handler that was never added
        /// leaves the delegate unchanged, and removing the last one sets the field back to null.
        /// </summary>
        public void RemoveExitHandler(Action action)
        {
            Action original = mExitHandlers;
            Action comparison;
            do
            {
                comparison = original;
                Action updated = (Action)Delegate.Remove(comparison, action);
                original = Interlocked.CompareExchange(ref mExitHandlers, updated, comparison);
            } while (original != comparison);
        }

        /// <summary>
        /// Handlers run synchronously on the calling thread in the order they were added. An
        /// exception from one handler propagates and skips the handlers after it.
        /// </summary>
        public void RaiseExitHandlers()
        {
            // The field is read once, so a concurrent removal cannot leave a null delegate to call.
            Action exitHandlers = mExitHandlers;
            if (exitHandlers != null)
            {
                exitHandlers();
            }
        }


        /// <summary>
        /// Startup order matters: crash handler, then service registration, then background
        /// initialization, then window creation. The window is shown only after the tasks finish,
        /// and the services that need its handle start after that.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // We don't want application quits when the first window is closed.
            this.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            // Runs before any window is created.
            AllowTaskbarJumpListIntegration();

            // Registered before anything else can fail, so exceptions from the startup code below
            // reach the crash handler; OnExit removes it again.
            AppDomain.CurrentDomain.UnhandledException += CrashHandler.HandleCrash;

            // Each call maps a key type to its implementation. All registrations happen here,
            // before the first Resolve, and later code looks services up only by these key types.
            ServiceLocator.Register<IAppPaths, AppPaths>();
            ServiceLocator.Register<IDistributorInstallerService, DistributorInstallerService>();
            ServiceLocator.Register<ITypeActivator, TypeActivator>();
            ServiceLocator.Register<EmbeddedResources, EmbeddedResourceProvider>();
            ServiceLocator.Register<AppInfo, AppInfoProvider>();
            ServiceLocator.Register<IDataStore, DatabaseInstaller>();
            ServiceLocator.Register<IUpgradesProvider, UpgradesProvider>();
            ServiceLocator.Register<SettingsStore, DatabaseSettingsStore>();
            ServiceLocator.Register<PasteSettings, PasteSettings>();
            ServiceLocator.Register<SyncTransport, SyncQueueManager>();
            ServiceLocator.Register<LinkRepository, LinkStore>();
            ServiceLocator.Register<IInstallerService, InstallerService>();
            ServiceLocator.Register<UserInfoProvider, SyncBootstrapper>();
            ServiceLocator.Register<DistributingFeature, SnippetManager>();
            ServiceLocator.Register<INotificationCenter, TrayIconController>();
            ServiceLocator.Register<UpdateSource, UpdateSourceService>();
            ServiceLocator.Register<IGlobalKeyEventService, GlobalKeyEventService>();
            ServiceLocator.Register<IGlobalClipboardService, GlobalClipboardService>();
            ServiceLocator.Register<BackgroundWorkerBase, UserInfoSyncWorker>();
            ServiceLocator.Register<SnippetUsageTracker, SnippetUsageTrackerService>();

            // Starts the host process and the uninstall timer. The second call reaches
            // StartUninstallTimer through a cast to DistributorUninstallService; OnExit makes the
            // matching kill and stop calls.
            ServiceLocator.Resolve<IDistributorInstallerService>().StartHostProcess();
            ((DistributorUninstallService)ServiceLocator.Resolve<IDistributorInstallerService>()).StartUninstallTimer();

            Logger.DebugText("Starting application {0}", ServiceLocator.Resolve<AppInfo>().GetVersion());
            
            // these files need to to be accessed later, these can take some time
            Task copyInstallers = Task.Factory.StartNew(() =>
                {
                    // copy installers etc.
                    ServiceLocator.Resolve<IInstallerService>().CopyInstallersToRedistFolders();

                    // Logged after the installers have been copied, before the distributor
                    // resource files are copied.
                    Logger.DebugText("Copying files from distributor setup folders to the redist folder in the home dierctory...");

                    // Copy Distributor files to the target directories that are located in the users directory
                    {
                        string javaScriptRedistFolder = ServiceLocator.Resolve<IAppPaths>().GetUserRedistJavaScriptFolder();
                        string cSharpRedistFolder = ServiceLocator.Resolve<IAppPaths>().GetUserRedistCSharpFolder();
                        // The source folder is the distributor resource folder under the default
                        // program folder. Files matching the collection pattern go to the
                        // JavaScript redist folder and files matching the collection-require
                        // pattern go to the C# redist folder. Overwrite is true, so each start
                        // replaces earlier copies. If the source folder is missing, GetFiles
                        // throws and the task faults; that failure reaches the catch below as an
                        // AggregateException and, being no known type, is rethrown.
                        string distributorSetupPath = Path.Combine(ServiceLocator.Resolve<IAppPaths>().GetDefaultProgramFolder(), IO.DISTRIBUTOR_RESOURCE_FOLDER_NAME);

                        foreach (string file in Directory.GetFiles(distributorSetupPath, IO.DISTRIBUTOR_RESOURCE_COLLECTION_FILE_NAME))
                        {
                            File.Copy(file, Path.Combine(javaScriptRedistFolder, Path.GetFileName(file)), true);
                        }
                        foreach (string file in Directory.GetFiles(distributorSetupPath, IO.DISTRIBUTOR_RESOURCE_COLLECTIONREQUIRE_FILE_NAME))
                        {
                            File.Copy(file, Path.Combine(cSharpRedistFolder, Path.GetFileName(file)), true);
                        }
                    }
                });


            // Load the database and the settings
            Task convertDatabase = Task.Factory.StartNew(() =>
                {
                    // The steps run in sequence on one worker thread: the data store runs first,
                    // then settings, sync transport and links. An exception ends the task and
                    // skips the later steps.
                    ServiceLocator.Resolve<IDataStore>().Run();

                    ServiceLocator.Resolve<SettingsStore>().Initialize();

                    ServiceLocator.Resolve<SyncTransport>().Initialize();

                    ServiceLocator.Resolve<LinkRepository>().Load();

                    Logger.DebugText("Initialized services!");
                });

            // Captured before the window exists, so the dispatcher is already available while
            // startup is still running.
            SetUiDispatcher(Dispatcher.CurrentDispatcher);

            MainWindow = new MainWindow();
            // ShutdownMode is explicit, so closing the main window alone would not end the
            // application. This handler calls Shutdown, which leads to OnExit.
            MainWindow.Closed += OnShutdown;

            Logger.DebugText("Waiting for services initialization to be completed...");

            // Wait till all prerequsite things are done, before we show the main window
            try
            {
                // Blocks the UI thread until both tasks have finished. If either task faulted,
                // WaitAll throws an AggregateException once both are done.
                Task.WaitAll(copyInstallers, convertDatabase);
            }
            catch (AggregateException ex)
            {
                // Only the first inner exception is examined. If both tasks failed, the second
                // failure gets no dialog.
                var inner = ex.InnerExceptions.First();
                // Each of the three known exception types is logged, gets a dialog, and then
                // reaches Environment.Exit. Any other exception is logged and rethrown out of
                // OnStartup, so Exit is not reached.
                if (inner is UpdateRequiredException)
                {
                    UpdateRequiredException updateRequiredException = (UpdateRequiredException)inner;
                    Logger.DebugText("startup failed because there already was a process of your Snippets application running - let them check");
                    DialogService.GetInstance().ShowFormattedDialog(updateRequiredException.GetDataVersion(), updateRequiredException.GetProgramVersion());
                }
                else if (inner is UpdateException)
                {
                    Logger.DebugText("startup failed because of a database migration error", inner);
                    DialogService.GetInstance().ShowEmptyDialog();
                }
                else if (inner is ADOException)
                {
                    Logger.DebugText("startup failed because of a db connection error", inner);
                    DialogService.GetInstance().ShowPlainDialog(inner.Message);
                }
                else
                {
                    Logger.DebugText(inner);
                    throw inner;
                }
                // Ends the process with exit code 0 in all three handled cases.
                System.Environment.Exit(0);
            }

            // Create the view model and attach it to the window
            Window mainWindow = MainWindow;
            // The window is cast to IViewFeedback. The view model is only created after the data
            // and settings tasks have succeeded.
            MainWindowViewModel mainWindowViewModel = new MainWindowViewModel((IViewFeedback)MainWindow);
            SetMainViewModel(mainWindowViewModel);

            mainWindow.DataContext = mainWindowViewModel;

            // Show window in order to obtain the handle
            var priorScopeState = ScopeState.Begin();
            MainWindow.Show();
            ScopeState.End(priorScopeState, "MainWindow.Show");

            // WindowInteropHelper returns a real handle only after Show has created the native
            // window; before that it would be IntPtr.Zero.
            SetMainWindowHandle(new WindowInteropHelper(MainWindow).Handle);
            SetUiDispatcher(MainWindow.Dispatcher);

            // Bootstrap updater
            AppUpdater.BootstrapUpdater();

            // Raises the per-host limit on concurrent HTTP connections before the update and sync
            // services below start making requests.
            ServicePointManager.DefaultConnectionLimit = 20;

            ServiceLocator.Resolve<SnippetUsageTracker>().Start();
            ServiceLocator.Resolve<UpdateSource>().Start();
            ServiceLocator.Resolve<IGlobalKeyEventService>().LoadSettingsAndAttachKeyEvents();
            ServiceLocator.Resolve<IGlobalClipboardService>().LoadSettingsAndAttachClipboards();
            // Set to true on every start.
            ServiceLocator.Resolve<SettingsStore>().SyncIsUserAskedAboutSynchronization = true;
            // The user info provider starts on a separate task that is not awaited. Startup
            // continues without waiting for it.
            Task.Factory.StartNew(() => ServiceLocator.Resolve<UserInfoProvider>().Start());
            Task enableDistributing = Task.Factory.StartNew(() => ServiceLocator.Resolve<DistributingFeature>().Enable());
            ServiceLocator.Resolve<INotificationCenter>().Start();
            ServiceLocator.Resolve<BackgroundWorkerBase>().Start();

            // Command-line arguments are treated as package files to install, once the add-ins are
            // mounted; on the UI thread.
            if (e.Args.Length > 0)
                enableDistributing.ContinueWith(t => HandleStartupFiles(e.Args), TaskScheduler.FromCurrentSynchronizationContext());

            // The start-up window opens modally and owned by the main window, so it stays above
            // it. ShowDialog blocks until it closes. It is skipped when the suppress setting is
            // true.
            if (!ServiceLocator.Resolve<SettingsStore>().InstallSuppressDefaultSnippetsGenerationWindow)
            {
                StartUpWindow startUpWindow = new StartUpWindow
                                            {
                                                Owner = MainWindow
                                            };

                startUpWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Teardown order: exit handlers first, then services are stopped and event hooks detached.
        /// The view model is disposed before the settings are flushed, and the data store is
        /// disposed after the flush. The distributor host and timer come after that.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            RaiseExitHandlers();
            ServiceLocator.Resolve<SnippetUsageTracker>().Stop();
            ServiceLocator.Resolve<UserInfoProvider>().Stop();
            ServiceLocator.Resolve<DistributingFeature>().Disable();
            ServiceLocator.Resolve<INotificationCenter>().Stop();
            ServiceLocator.Resolve<IGlobalKeyEventService>().DetachKeyEvents();
            ServiceLocator.Resolve<IGlobalClipboardService>().DetachClipboards();
            ServiceLocator.Resolve<UpdateSource>().Stop();
            GetMainViewModel().Dispose();
            ServiceLocator.Resolve<SettingsStore>().Flush();
            ServiceLocator.Resolve<IDataStore>().Dispose();

            Logger.DebugText("\n\n");

            ServiceLocator.Resolve<IDistributorInstallerService>().KillVMHostProcess();
            ((DistributorUninstallService)ServiceLocator.Resolve<IDistributorInstallerService>()).StopUninstallTimer();

            // Removed last, so crashes during the teardown steps above still reach the handler.
            AppDomain.CurrentDomain.UnhandledException -= CrashHandler.HandleCrash;

            base.OnExit(e);
        }

        /// <summary>
        /// Installs only the arguments that the distributing feature recognizes as distributor
        /// files. For example, with args "a.txt" and a recognized package, only the package is
        /// passed to the install command. An empty array, or no recognized file, does nothing
        /// beyond the foreground permission.
        /// </summary>
        public void HandleStartupFiles(string[] files)
        {
            WindowActivator.AllowSetForegroundWindow();

            if (files.Length > 0)
            {
                var installerSnippetFiles = files.Where(x => ServiceLocator.Resolve<DistributingFeature>().IsDistributorFile(x)).ToArray();

                if (installerSnippetFiles.Length > 0)
                    GetMainViewModel().DistributorLocalInstallCommand.Execute(installerSnippetFiles);
            }
        }

        // Necessary, before JumpLists get applied...
        private void AllowTaskbarJumpListIntegration()
        {
            // Any exception while setting the application id is swallowed, so startup continues
            // without it.
            try
            {
                if (TaskbarManager.IsPlatformSupported)
                    TaskbarManager.Instance.ApplicationId = "de.Snippets.Snippets";
            }
            catch { }
        }

        /// <summary>
        /// Closed handler of the main window; it turns closing into a full application shutdown.
        /// </summary>
        private void OnShutdown(object sender, EventArgs e)
        {
            Shutdown();
        }
    }
}
