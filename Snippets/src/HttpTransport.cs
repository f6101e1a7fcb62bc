/*
 * Sends one HTTP request and turns the reply into an HttpResult or a typed exception. Send rebases
 * the URI onto the configured sync server, applies proxy, user agent, an optional authorization
 * header and a form body, then reads the body with ReadContent and keeps a retry delay header.
 * Transport faults become ServiceException. HTTP error replies are read and parsed into
 * HttpClientException or ApiException, and an API error may also clear the stored access token or
 * switch sync off in the shared SettingsStore.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Snippets.Sync;
using Snippets.Sync.HttpRequests;

internal sealed class HttpTransport
{
    #region API

    /// <summary>
    /// Overload without authorization, so no authorization header is added.
    /// </summary>
    public HttpResult Send(Uri serverUri, HttpMethod method, string body)
    {
        return this.Send(serverUri, method, body, null);
    }

    public HttpResult Send(Uri serverUri, HttpMethod method, string body, string authorization)
    {
        try
        {
            // Every call goes to the server the settings name (by default the local stand-in,
            // stubs/SyncServer), never to the hosts written in the code.
            var settings = ServiceLocator.Resolve<SettingsStore>();
            string server = settings.SyncServerAddress;
            // Only PathAndQuery of the caller's URI is kept. Because it starts with a slash, it
            // also replaces any path in the configured base. An empty setting falls back to a
            // fixed loopback default.
            serverUri = new Uri(new Uri(string.IsNullOrEmpty(server) ? "http://127.0.0.1:8770/" : server), serverUri.PathAndQuery);
            var request = WebRequest.Create(serverUri) as HttpWebRequest;
            // The cast yields null when the configured scheme produces a non-HTTP request type,
            // for example FTP or file. That case becomes a client error with no status.
            if (request == null)
            {
                throw new HttpClientException(StringTable.Get(-644022435), null, null);
            }

            // The proxy preference: None sends directly, Manual through the stored address and
            // port, System keeps the default proxy.
            if (settings.SyncProxyUsing == ProxyUsingEnum.None)
            {
                request.Proxy = null;
            }
            else if (settings.SyncProxyUsing == ProxyUsingEnum.Manual)
            {
                request.Proxy = new WebProxy(settings.SyncManualProxyAddress, settings.SyncManualProxyPort);
            }

            var appInfo = ServiceLocator.Resolve<AppInfo>();
            request.Method = method.ToString();
            request.UserAgent = string.Format(
                StringTable.Get(-644022402), appInfo == null ? StringTable.Get(-644022601) : appInfo.Version);

            if (!string.IsNullOrEmpty(authorization))
            {
                request.Headers.Add(StringTable.Get(-644022523), authorization);
            }

            // Content type and length have to be set before GetRequestStream, because
            // HttpWebRequest rejects header changes once the stream is open. A null or empty body
            // sends no body at all.
            if (!string.IsNullOrEmpty(body))
            {
                byte[] bytes = Encoding.ASCII.GetBytes(body);
                request.ContentType = StringTable.Get(-644022511);
                request.ContentLength = bytes.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Close();
                }
            }

            // GetResponse throws WebException for error statuses, including 304, so only
            // successful replies reach the code below.
            var response = (HttpWebResponse)request.GetResponse();
            var result = new HttpResult();
            result.SetContent(ReadContent(response));

            string retryAfter = response.Headers[StringTable.Get(-644023095)];
            int seconds;
            // Only a positive whole number of seconds below one day is kept. For example, 120
            // gives a two-minute delay, while 86400, 0, a negative value or a date form leaves the
            // delay null.
            if (!string.IsNullOrEmpty(retryAfter) && int.TryParse(retryAfter, out seconds) && seconds > 0)
            {
                if (seconds < TimeSpan.FromDays(1).TotalSeconds)
                {
                    result.SetRetryAfter(TimeSpan.FromSeconds(seconds));
                }
            }

            return result;
        }
        catch (WebException exception)
        {
            // Failures that have no HTTP reply, such as timeouts or refused connections, become
            // ServiceException.
            if (exception.Status != WebExceptionStatus.ProtocolError)
            {
                throw new ServiceException(string.Format(StringTable.Get(-644023203), exception.Message));
            }

            var errorResponse = exception.Response as HttpWebResponse;
            if (errorResponse == null)
            {
                throw new HttpClientException(
                    string.Format(StringTable.Get(-644023077), exception.Message), exception, null);
            }

            string content = ReadContent(errorResponse);
            // A 304 reply becomes HttpClientException with status NotModified. GetChangeSetPortion
            // catches exactly this case to end its paging.
            if (errorResponse.StatusCode == HttpStatusCode.NotModified)
            {
                throw new HttpClientException(StringTable.Get(-644023045), exception, errorResponse.StatusCode);
            }

            ApiResponse parsed = JsonSerializer.Parse<string>(content);
            if (parsed is ErrorResponse)
            {
                var error = parsed as ErrorResponse;
                throw new HttpClientException(error.ErrorMessage, exception, errorResponse.StatusCode);
            }

            if (parsed is XmlApiError)
            {
                var apiError = parsed as XmlApiError;
                var settingsStore = ServiceLocator.Resolve<SettingsStore>();
                if (settingsStore != null)
                {
                    // A NotAuthenticated reply discards the stored access token that the server
                    // rejected.
                    if (apiError.ApiError == ApiErrorEnum.NotAuthenticated)
                    {
                        settingsStore.SyncAccessToken = null;
                    }

                    // A version mismatch warns the user and turns sync off before the exception is
                    // thrown.
                    if (apiError.ApiError == ApiErrorEnum.ApiVersionError)
                    {
                        DialogService.GetInstance().ShowWarning();
                        settingsStore.SyncIsEnabled = false;
                    }
                }

                // ApiException keeps the status, code and text. SyncApiClient checks these to
                // treat ObjectNotFound as an empty result or to log the signed request.
                throw new ApiException(
                    string.Format(StringTable.Get(-644023142), apiError.ErrorText),
                    exception,
                    errorResponse.StatusCode,
                    apiError.ApiError,
                    apiError.ErrorText);
            }

            throw new HttpClientException(
                string.Format(StringTable.Get(-644023134), exception.Message), exception, errorResponse.StatusCode);
        }
        catch (ProtocolViolationException exception)
        {
            // Protocol violations, invalid request state and unsupported operations all surface as
            // ServiceException, the same type used for network faults.
            throw new ServiceException(string.Format(StringTable.Get(-644023177), exception.Message));
        }
        catch (InvalidOperationException exception)
        {
            throw new ServiceException(string.Format(StringTable.Get(-644023177), exception.Message));
        }
        catch (NotSupportedException exception)
        {
            throw new ServiceException(string.Format(StringTable.Get(-644023177), exception));
        }
    }

    #endregion API

    #region AuxRead

    /// <summary>
    /// Returns the body text, or an empty string for a null response or a missing stream. The
    /// charset declared by the response chooses the decoder.
    /// </summary>
    private static string ReadContent(HttpWebResponse response)
    {
        if (response == null)
        {
            return string.Empty;
        }

        // When the response names no charset, UTF-8 is assumed.
        Encoding encoding = string.IsNullOrEmpty(response.CharacterSet)
            ? Encoding.UTF8
            : Encoding.GetEncoding(response.CharacterSet);

        using (Stream stream = response.GetResponseStream())
        {
            if (stream != null)
            {
                return new StreamReader(stream, encoding).ReadToEnd();
            }
        }

        return string.Empty;
    }

    #endregion AuxRead
}
