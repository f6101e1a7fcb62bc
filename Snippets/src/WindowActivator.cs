using System.Windows;

internal sealed class WindowActivator
{
    private const int ASFW_ANY = -1;

    private static Window MyWindow
    {
        get { return ServiceLocator.CurrentApp().MainWindow; }
    }

    /// <summary>
    /// Does nothing before the main window exists; otherwise shows it, restores it from minimized,
    /// then activates it.
    /// </summary>
    public static void ShowMainWindow()
    {
        if (MyWindow == null)
        {
            return;
        }

        if (!MyWindow.IsVisible)
        {
            MyWindow.Show();
        }
        if (MyWindow.WindowState == WindowState.Minimized)
        {
            MyWindow.WindowState = WindowState.Normal;
        }
        MyWindow.Activate();
        MyWindow.Focus();
    }

    /// <summary>
    /// Lets any process set the foreground window, so a window that another process asks for
    /// can come to the front.
    /// </summary>
    public static void AllowSetForegroundWindow()
    {
        NativeWindowHelper.AllowSetForegroundWindow(ASFW_ANY);
    }
}
