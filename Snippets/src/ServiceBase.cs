/// <summary>
/// The user's side of the sign-in (DialogService): opens the sign-in page and takes the
/// verifier the user types, and decides what happens after a failed sign-in.
/// </summary>
internal abstract class ServiceBase
{
    /// <summary>
    /// Shows the sign-in page for the request token and returns the verifier the user typed
    /// (empty when none).
    /// </summary>
    public abstract string RequestKeyGeneration(string tokenParameter);

    /// <summary>
    /// No sign-in session is kept beside the stored token, so once the service has cleared the
    /// token there is nothing left to check.
    /// </summary>
    public virtual bool HasCorrectCookie()
    {
        return false;
    }

    /// <summary>
    /// Forgets the stored token, so the next sign-in starts afresh.
    /// </summary>
    public virtual void ResetLogin()
    {
        ServiceLocator.Resolve<SettingsStore>().Delete(SettingKey.Sync_AccessToken);
    }

    /// <summary>
    /// Whether to try signing in again after a failure; by default not.
    /// </summary>
    public virtual bool ResetWithException(string message)
    {
        return false;
    }
}
