namespace Snippets.Sync.HttpRequests
{
    /// <summary>
    /// Error codes of the sync service's structured error replies (XmlApiError). A code the enum
    /// does not define reads as Unknown; the zero value is what an error without a readable code
    /// keeps.
    /// </summary>
    internal enum ApiErrorEnum
    {
        Unknown = 0,
        NotAuthenticated = 1,
        ApiVersionError = 2,
        ObjectNotFound = 3
    }
}
