using System;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The services App.OnStartup registers that the tests share, registered once for the whole run
/// (ServiceLocator takes one registration per type): paths in a temporary folder, the test user
/// database, the loaded entity store and settings.
/// </summary>
static class TestServices
{
    static bool _registered;

    public static void Register()
    {
        lock (typeof(TestServices))
        {
            if (_registered) return;
            _registered = true;
            // Mono has no WPF. The first compile of a method that names a class with a WPF field
            // (DialogService, on the error paths of HttpTransport and others) fails as a whole;
            // once the class has failed to load, later compiles fail only at that call.
            try { LoadDialogService(); } catch (Exception) { }
            ServiceLocator.Register<IAppPaths, TempAppPaths>();
            ServiceLocator.Register<AppInfo, AppInfoProvider>();
            ServiceLocator.Register<EmbeddedResources, EmbeddedResourceProvider>();
            ServiceLocator.Register<IDataStore, TestDataStore>();
            ServiceLocator.Register<SettingsStore, DatabaseSettingsStore>();
            ServiceLocator.Register<LinkRepository, LinkStore>();
            ServiceLocator.Register<SyncTransport, SyncQueueManager>();
            ServiceLocator.Resolve<SettingsStore>().Initialize();
            ServiceLocator.Resolve<LinkRepository>().Load();
            ServiceLocator.Resolve<SyncTransport>().Initialize();
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static void LoadDialogService()
    {
        DialogService.GetInstance();
    }
}
