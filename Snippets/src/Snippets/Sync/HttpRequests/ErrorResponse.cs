namespace Snippets.Sync.HttpRequests
{
    /// <summary>
    /// An error reply that carries only a message, {"error":"text"}; HttpTransport turns it into
    /// an HttpClientException.
    /// </summary>
    internal sealed class ErrorResponse : ApiResponse
    {
        public ErrorResponse(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public string ErrorMessage { get; private set; }
    }
}
