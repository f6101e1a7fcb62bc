namespace Snippets.Sync.HttpRequests
{
    /// <summary>
    /// Hands SyncApiClient the access token its signed calls use (SessionTokenProvider: the
    /// stored token, or a new sign-in).
    /// </summary>
    internal interface RequestFactory
    {
        OAuthToken GetAccessToken();
    }
}
