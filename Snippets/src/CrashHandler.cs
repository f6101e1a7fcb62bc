using System;
using System.Windows;
using Snippets.UI.Views;

/// <summary>
/// Logs an exception nothing else caught and offers the crash report, unless the user turned the
/// crash dialog off.
/// </summary>
static class CrashHandler
{
    public static void HandleCrash(object sender, UnhandledExceptionEventArgs e)
    {
        Logger.Error(e.ExceptionObject);
        try
        {
            if (ServiceLocator.Resolve<SettingsStore>().AppSuppressCrashDialog || Application.Current == null)
                return;

            Application.Current.Dispatcher.Invoke(new Action(() => new CrashDialog().ShowDialog()));
        }
        catch (Exception exception)
        {
            // The process is ending anyway; a failure to show the report is only logged.
            Logger.Error(exception);
        }
    }
}
