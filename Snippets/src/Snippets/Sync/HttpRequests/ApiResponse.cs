namespace Snippets.Sync.HttpRequests
{
    /// <summary>
    /// A reply of the sync service as JsonSerializer.Parse reads it: a ResultList, an
    /// ErrorResponse or an XmlApiError.
    /// </summary>
    internal abstract class ApiResponse
    {
    }
}
