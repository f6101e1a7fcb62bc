/// <summary>
/// The tray icon and its menu (TrayIconController), started with the application and stopped
/// when it exits.
/// </summary>
internal interface INotificationCenter
{
    void Start();

    void Stop();
}
