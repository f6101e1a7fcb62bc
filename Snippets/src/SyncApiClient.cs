/*
 * Client for the sync server's API. It exchanges OAuth request and access tokens, reads, posts and
 * deletes labels, snippets, sidebar items and highlights, reads licenses, pages through changesets
 * and fetches user info. For data calls, an id field is moved into the URL placeholder, the fields
 * are sanitized, a request string is signed with the token secret, and the signature goes out as
 * an authorization header through HttpTransport. Replies are parsed into ResultList wrappers; a
 * missing object yields null, while other server errors propagate as transport exceptions. The
 * static members send unsigned requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Snippets.Base;
using Snippets.Distributing.Updates;
using Snippets.Sync.DataContracts;
using Snippets.Sync.HttpRequests;
using Snippets.Sync.SyncQueueSerialization;

#region API

internal sealed class SyncApiClient : ISyncApi
{
    #region Fields

    /// <summary>
    /// Consumer settings used by every signing call.
    /// </summary>
    private readonly ClientSettings settings;

    /// <summary>
    /// Supplies the access token for SendGet without a token, for SendPost and for SendDelete. It
    /// must be set through SetRequestFactory before any of these run. The token exchange and the
    /// static methods don't use it.
    /// </summary>
    private RequestFactory requestFactory;

    #endregion Fields

    #region Constructors

    public SyncApiClient(ClientSettings settings)
    {
        this.settings = settings;
    }

    public void SetRequestFactory(RequestFactory factory)
    {
        this.requestFactory = factory;
    }

    #endregion Constructors

    #region Tokens

    /// <summary>
    /// First OAuth step. The signed parameters travel in the POST body, not in a header, and the
    /// signature uses an empty token secret because no token exists yet. The reply is read as a
    /// query string holding the token and secret; a reply that JsonSerializer.IsError flags yields
    /// null.
    /// </summary>
    public OAuthToken GetRequestToken(Uri serverUri)
    {
        string nonce = IdGenerator.GetRandomNumber();
        string timestamp = IdGenerator.GetTimestamp();
        string postData;
        string requestString = OAuthSigner.BuildSignedPost(serverUri, this.settings, timestamp, nonce, out postData);
        string signature = RequestSigner.Sign(requestString, this.settings, string.Empty);
        string body = OAuthSigner.FormatParameter(postData, signature);

        var transport = new HttpTransport();
        string resultText = transport.Send(serverUri, HttpMethod.POST, body).GetContent();
        if (JsonSerializer.IsError(resultText))
        {
            return null;
        }

        var token = new OAuthToken();
        token.Token = QueryStringParser.GetTokenFromQuery(resultText);
        token.Secret = QueryStringParser.GetTokenSecretFromQuery(resultText);
        return token;
    }

    /// <summary>
    /// Second OAuth step, like GetRequestToken, except that the signed post includes the request
    /// token and verifier and the signature uses the request token's secret.
    /// </summary>
    public OAuthToken GetAccessToken(Uri serverUri, OAuthToken requestToken, string verifier)
    {
        string nonce = IdGenerator.GetRandomNumber();
        string timestamp = IdGenerator.GetTimestamp();
        string postData;
        string requestString = OAuthSigner.BuildSignedPostWithToken(
            serverUri, this.settings, timestamp, nonce, requestToken, verifier, out postData);
        string signature = RequestSigner.Sign(requestString, this.settings, requestToken.Secret);
        string body = OAuthSigner.FormatParameter(postData, signature);

        var transport = new HttpTransport();
        string resultText = transport.Send(serverUri, HttpMethod.POST, body).GetContent();
        if (JsonSerializer.IsError(resultText))
        {
            return null;
        }

        var token = new OAuthToken();
        token.Token = QueryStringParser.GetTokenFromQuery(resultText);
        token.Secret = QueryStringParser.GetTokenSecretFromQuery(resultText);
        return token;
    }

    #endregion Tokens

    #region AuxFields

    /// <summary>
    /// Fills the URL's id placeholder from the field with the id key, then removes that field so it
    /// isn't also sent as a parameter. If the URL has no placeholder, the field stays in the list;
    /// if there is no id field, nothing changes.
    /// </summary>
    private static void ReplaceIdPlaceholder(ref string url, List<FieldChange> fields)
    {
        FieldChange idField = fields.Find(field => field.Name == StringTable.Get(-644041698));
        if (idField == null)
        {
            return;
        }

        // Replace substitutes every occurrence of the placeholder with the same value.
        if (url.IndexOf(StringTable.Get(-644025590)) > -1)
        {
            url = url.Replace(StringTable.Get(-644025590), idField.Value);
            fields.Remove(idField);
        }
    }

    /// <summary>
    /// Rewrites names and values in place. Callers run this before signing so that the signed text
    /// matches what is sent.
    /// </summary>
    private static void SanitizeFields(IEnumerable<FieldChange> fields)
    {
        foreach (FieldChange field in fields)
        {
            field.Name = Sanitizer.Sanitize(field.Name);
            field.Value = Sanitizer.Sanitize(field.Value);
        }
    }

    #endregion AuxFields

    #region AuxSendRequests

    /// <summary>
    /// GET with no parameters. A null token makes the overload below fetch the access token from
    /// the request factory.
    /// </summary>
    private HttpResult SendGet(string url, OAuthToken token)
    {
        return this.SendGet(url, new List<FieldChange>(), token);
    }

    /// <summary>
    /// Signs and sends a GET. The placeholder and sanitizing steps run first so the request string
    /// covers the final path and the exact values. The fields are signed as parameters and only
    /// afterwards appended to the URL as its query.
    /// </summary>
    private HttpResult SendGet(string url, List<FieldChange> fields, OAuthToken token)
    {
        ReplaceIdPlaceholder(ref url, fields);
        SanitizeFields(fields);

        if (token == null)
        {
            token = this.requestFactory.GetAccessToken();
        }

        string nonce = IdGenerator.GetRandomNumber();
        string timestamp = IdGenerator.GetTimestamp();
        string requestString = OAuthSigner.BuildRequestString(url, HttpMethod.GET, this.settings, timestamp, nonce, token, fields);
        string signature = RequestSigner.Sign(requestString, this.settings, token.Secret);
        string authorization = OAuthSigner.BuildAuthorizationHeader(nonce, timestamp, this.settings, token, signature);

        var transport = new HttpTransport();
        // When no fields remain, for example after the only field, the id, went into the path, the
        // URL gets no query part.
        if (fields.Count > 0)
        {
            url = string.Format(StringTable.Get(-644025570), url, OAuthSigner.JoinParameters(fields));
        }

        try
        {
            return transport.Send(new Uri(url), HttpMethod.GET, null, authorization);
        }
        catch (ApiException exception)
        {
            // A missing object becomes an empty result instead of an error. The single-item
            // getters then see empty content and return null.
            if (exception.GetApiError() == ApiErrorEnum.ObjectNotFound)
            {
                return new HttpResult();
            }

            // For an authentication failure whose message contains a fixed marker, the signed
            // request string is logged for diagnosis. The exception is still rethrown.
            if (exception.GetApiError() == ApiErrorEnum.NotAuthenticated
                && exception.GetErrorMessage().Contains(StringTable.Get(-644025556)))
            {
                LogError(StringTable.Get(-644025548), requestString);
            }

            throw;
        }
    }

    /// <summary>
    /// Signs and sends a DELETE. Here the fields only fill the id placeholder: the request is
    /// signed with no parameters and sent with no body.
    /// </summary>
    private string SendDelete(string url, List<FieldChange> fields)
    {
        ReplaceIdPlaceholder(ref url, fields);

        OAuthToken token = this.requestFactory.GetAccessToken();
        string nonce = IdGenerator.GetRandomNumber();
        string timestamp = IdGenerator.GetTimestamp();
        string requestString = OAuthSigner.BuildRequestString(url, HttpMethod.DELETE, this.settings, timestamp, nonce, token, null);
        string signature = RequestSigner.Sign(requestString, this.settings, token.Secret);
        string authorization = OAuthSigner.BuildAuthorizationHeader(nonce, timestamp, this.settings, token, signature);

        var transport = new HttpTransport();

        try
        {
            return transport.Send(new Uri(url), HttpMethod.DELETE, null, authorization).GetContent();
        }
        catch (ApiException exception)
        {
            if (exception.GetApiError() == ApiErrorEnum.NotAuthenticated
                && exception.GetErrorMessage().Contains(StringTable.Get(-644025556)))
            {
                LogError(StringTable.Get(-644025548), requestString);
            }

            throw;
        }
    }

    /// <summary>
    /// Signs and sends a POST. After the placeholder and sanitizing steps, the remaining fields are
    /// signed as parameters and joined into the form body.
    /// </summary>
    private string SendPost(string url, List<FieldChange> fields)
    {
        ReplaceIdPlaceholder(ref url, fields);
        SanitizeFields(fields);

        OAuthToken token = this.requestFactory.GetAccessToken();
        string nonce = IdGenerator.GetRandomNumber();
        string timestamp = IdGenerator.GetTimestamp();
        string requestString = OAuthSigner.BuildRequestString(url, HttpMethod.POST, this.settings, timestamp, nonce, token, fields);
        string signature = RequestSigner.Sign(requestString, this.settings, token.Secret);
        string authorization = OAuthSigner.BuildAuthorizationHeader(nonce, timestamp, this.settings, token, signature);

        var transport = new HttpTransport();

        try
        {
            return transport.Send(new Uri(url), HttpMethod.POST, OAuthSigner.JoinParameters(fields), authorization).GetContent();
        }
        catch (ApiException exception)
        {
            if (exception.GetApiError() == ApiErrorEnum.NotAuthenticated
                && exception.GetErrorMessage().Contains(StringTable.Get(-644025556)))
            {
                LogError(StringTable.Get(-644025548), requestString);
            }

            throw;
        }
    }

    #endregion AuxSendRequests

    #region Labels

    /// <summary>
    /// Reads the whole collection. A body that doesn't parse into a result list is logged and
    /// yields an empty list, so callers get an empty list in either case.
    /// </summary>
    public List<LabelContract> GetLabels()
    {
        string resultText = this.SendGet(ServerPath.GetLabelsUrl(), null).GetContent();
        ApiResponse response = JsonSerializer.Parse<LabelContract>(resultText);
        var collection = response as ResultList<LabelContract>;
        if (collection == null)
        {
            LogError(StringTable.Get(-644026146));
            return new List<LabelContract>();
        }

        return collection.Items;
    }

    /// <summary>
    /// Reads one label by id, with the id field filling the item URL's placeholder. An empty body,
    /// as produced for ObjectNotFound, gives null. SingleOrDefault gives null for zero items and
    /// throws if the server returns more than one.
    /// </summary>
    public LabelContract GetLabel(string id)
    {
        string resultText = this.SendGet(
            ServerPath.GetLabelUrl(),
            new List<FieldChange> { new FieldChange(StringTable.Get(-644041698), id) },
            null).GetContent();
        if (string.IsNullOrEmpty(resultText))
        {
            return null;
        }

        ApiResponse response = JsonSerializer.Parse<LabelContract>(resultText);
        var collection = response as ResultList<LabelContract>;
        if (collection == null)
        {
            LogError(StringTable.Get(-644026228));
            return null;
        }

        return collection.Items.SingleOrDefault();
    }

    /// <summary>
    /// Posts the label's full change list to the collection URL.
    /// </summary>
    public void PostLabel(LabelContract label, DateTime changeTime)
    {
        List<FieldChange> fields = DataContractMapper.BuildChangeList(label, changeTime);
        this.SendPost(ServerPath.GetLabelsUrl(), fields);
    }

    /// <summary>
    /// Sends only the edited fields to the item URL. If the mapped list carries the id field, that
    /// field fills the placeholder.
    /// </summary>
    public void PostLabelFieldEdit(string id, FieldEditActionContainer edits, DateTime changeTime)
    {
        List<FieldChange> fields = DataContractMapper.BuildFieldEditList(typeof(LabelContract), id, edits, changeTime);
        this.SendPost(ServerPath.GetLabelUrl(), fields);
    }

    /// <summary>
    /// The header fields only serve to fill the URL placeholder, since SendDelete transmits no
    /// parameters.
    /// </summary>
    public void DeleteLabel(string id, DateTime changeTime)
    {
        List<FieldChange> fields = DataContractMapper.BuildHeaderFields(id, changeTime);
        this.SendDelete(ServerPath.GetLabelUrl(), fields);
    }

    #endregion Labels

    #region Licenses

    /// <summary>
    /// Licenses use the same read pattern as labels but are read-only here.
    /// </summary>
    public List<LicenseContract> GetLicenses()
    {
        string resultText = this.SendGet(ServerPath.GetLicensesUrl(), null).GetContent();
        ApiResponse response = JsonSerializer.Parse<LicenseContract>(resultText);
        var collection = response as ResultList<LicenseContract>;
        if (collection == null)
        {
            LogError(StringTable.Get(-644026207));
            return new List<LicenseContract>();
        }

        return collection.Items;
    }

    public LicenseContract GetLicense(string id)
    {
        string resultText = this.SendGet(
            ServerPath.GetLicenseUrl(),
            new List<FieldChange> { new FieldChange(StringTable.Get(-644041698), id) },
            null).GetContent();
        if (string.IsNullOrEmpty(resultText))
        {
            return null;
        }

        ApiResponse response = JsonSerializer.Parse<LicenseContract>(resultText);
        var collection = response as ResultList<LicenseContract>;
        if (collection == null)
        {
            LogError(StringTable.Get(-644026287));
            return null;
        }

        return collection.Items.SingleOrDefault();
    }

    #endregion Licenses

    #region Snippets

    /// <summary>
    /// Same collection read as GetLabels, with its own log message when parsing fails.
    /// </summary>
    public List<SnippetContract> GetSnippets()
    {
        string resultText = this.SendGet(ServerPath.GetSnippetsUrl(), null).GetContent();
        ApiResponse response = JsonSerializer.Parse<SnippetContract>(resultText);
        var collection = response as ResultList<SnippetContract>;
        if (collection == null)
        {
            LogError(StringTable.Get(-644026368));
            return new List<SnippetContract>();
        }

        return collection.Items;
    }

    public SnippetContract GetSnippet(string id)
    {
        string resultText = this.SendGet(
            ServerPath.GetSnippetUrl(),
            new List<FieldChange> { new FieldChange(StringTable.Get(-644041698), id) },
            null).GetContent();
        if (string.IsNullOrEmpty(resultText))
        {
            return null;
        }

        ApiResponse response = JsonSerializer.Parse<SnippetContract>(resultText);
        var collection = response as ResultList<SnippetContract>;
        if (collection == null)
        {
            LogError(StringTable.Get(-644026320));
            return null;
        }

        return collection.Items.SingleOrDefault();
    }

    public void PostSnippet(SnippetContract snippet, DateTime changeTime)
    {
        List<FieldChange> fields = DataContractMapper.BuildChangeList(snippet, changeTime);
        this.SendPost(ServerPath.GetSnippetsUrl(), fields);
    }

    public void PostSnippetFieldEdit(string id, FieldEditActionContainer edits, DateTime changeTime)
    {
        List<FieldChange> fields = DataContractMapper.BuildFieldEditList(typeof(SnippetContract), id, edits, changeTime);
        this.SendPost(ServerPath.GetSnippetUrl(), fields);
    }

    public void DeleteSnippet(string id, DateTime changeTime)
    {
        List<FieldChange> fields = DataContractMapper.BuildHeaderFields(id, changeTime);
        this.SendDelete(ServerPath.GetSnippetUrl(), fields);
    }

    #endregion Snippets

    #region SidebarItems

    /// <summary>
    /// Sidebar items repeat the label pattern: collection read, single read by id, full post, field
    /// edit and delete.
    /// </summary>
    public List<SidebarItemContract> GetSidebarItems()
    {
        string resultText = this.SendGet(ServerPath.GetSidebarItemsUrl(), null).GetContent();
        ApiResponse response = JsonSerializer.Parse<SidebarItemContract>(resultText);
        var collection = response as ResultList<SidebarItemContract>;
        if (collection == null)
        {
            LogError(StringTable.Get(-644025881));
            return new List<SidebarItemContract>();
        }

        return collection.Items;
    }

    public SidebarItemContract GetSidebarItem(string id)
    {
        string resultText = this.SendGet(
            ServerPath.GetSidebarItemUrl(),
            new List<FieldChange> { new FieldChange(StringTable.Get(-644041698), id) },
            null).GetContent();
        if (string.IsNullOrEmpty(resultText))
        {
            return null;
        }

        ApiResponse response = JsonSerializer.Parse<SidebarItemContract>(resultText);
        var collection = response as ResultList<SidebarItemContract>;
        if (collection == null)
        {
            LogError(StringTable.Get(-644025940));
            return null;
        }

        return collection.Items.SingleOrDefault();
    }

    public void PostSidebarItem(SidebarItemContract item, DateTime changeTime)
    {
        List<FieldChange> fields = DataContractMapper.BuildChangeList(item, changeTime);
        this.SendPost(ServerPath.GetSidebarItemsUrl(), fields);
    }

    public void PostSidebarItemFieldEdit(string id, FieldEditActionContainer edits, DateTime changeTime)
    {
        List<FieldChange> fields = DataContractMapper.BuildFieldEditList(typeof(SidebarItemContract), id, edits, changeTime);
        this.SendPost(ServerPath.GetSidebarItemUrl(), fields);
    }

    public void DeleteSidebarItem(string id, DateTime changeTime)
    {
        List<FieldChange> fields = DataContractMapper.BuildHeaderFields(id, changeTime);
        this.SendDelete(ServerPath.GetSidebarItemUrl(), fields);
    }

    #endregion SidebarItems

    #region Highlights

    /// <summary>
    /// Highlights can be read and field-edited here, but not posted whole or deleted.
    /// </summary>
    public List<HighlightContract> GetHighlights()
    {
        string resultText = this.SendGet(ServerPath.GetHighlightsUrl(), null).GetContent();
        ApiResponse response = JsonSerializer.Parse<HighlightContract>(resultText);
        var collection = response as ResultList<HighlightContract>;
        if (collection == null)
        {
            LogError(StringTable.Get(-644026024));
            return new List<HighlightContract>();
        }

        return collection.Items;
    }

    public HighlightContract GetHighlight(string id)
    {
        string resultText = this.SendGet(
            ServerPath.GetHighlightUrl(),
            new List<FieldChange> { new FieldChange(StringTable.Get(-644041698), id) },
            null).GetContent();
        if (string.IsNullOrEmpty(resultText))
        {
            return null;
        }

        ApiResponse response = JsonSerializer.Parse<HighlightContract>(resultText);
        var collection = response as ResultList<HighlightContract>;
        if (collection == null)
        {
            LogError(StringTable.Get(-644026102));
            return null;
        }

        return collection.Items.SingleOrDefault();
    }

    public void PostHighlightFieldEdit(string id, FieldEditActionContainer edits, DateTime changeTime)
    {
        List<FieldChange> fields = DataContractMapper.BuildFieldEditList(typeof(HighlightContract), id, edits, changeTime);
        this.SendPost(ServerPath.GetHighlightUrl(), fields);
    }

    #endregion Highlights

    #region AuxSendChangesetRequests

    /// <summary>
    /// Pages through changesets, asking each time from the highest ID seen so far, until a portion
    /// comes back empty. For example, starting at 10, if the first reply holds IDs 11 to 15, the
    /// next request asks from 15, and an empty reply then ends the loop with those five items. A
    /// null start sends the first request without a number. The delay returned is the one from the
    /// last request. The loop ends only when the server returns an empty portion.
    /// </summary>
    public List<ChangeSetContract> GetChangeSets(int? fromNumber, out TimeSpan? delay)
    {
        var result = new List<ChangeSetContract>();
        List<ChangeSetContract> contracts;
        int? currentNumber = fromNumber;
        do
        {
            contracts = this.GetChangeSetPortion(currentNumber, out delay);
            if (contracts.Count > 0)
            {
                currentNumber = contracts.Max(item => item.ID);
            }

            result.AddRange(contracts);
        } while (contracts.Count > 0);

        return result;
    }

    /// <summary>
    /// Fetches one portion. A 304 reply, an empty body or an unparsable body each count as an empty
    /// portion, which ends the paging loop. Other client errors propagate.
    /// </summary>
    private List<ChangeSetContract> GetChangeSetPortion(int? fromNumber, out TimeSpan? delay)
    {
        delay = null;

        HttpResult response;
        try
        {
            response = fromNumber.HasValue
                ? this.SendGet(
                    ServerPath.GetChangeSetsUrl(),
                    new List<FieldChange> { new FieldChange(StringTable.Get(-644026053), fromNumber.ToString()) },
                    null)
                : this.SendGet(ServerPath.GetChangeSetsUrl(), null);
        }
        catch (HttpClientException exception)
        {
            if (exception.GetHttpStatus() == HttpStatusCode.NotModified)
            {
                return new List<ChangeSetContract>();
            }

            throw;
        }

        // The delay is read before the content check, so it is reported even for an empty reply.
        delay = response.GetRetryAfter();
        if (string.IsNullOrEmpty(response.GetContent()))
        {
            return new List<ChangeSetContract>();
        }

        ApiResponse parsed = JsonSerializer.Parse<ChangeSetContract>(response.GetContent());
        var contractArray = parsed as ResultList<ChangeSetContract>;
        if (contractArray == null)
        {
            LogError(StringTable.Get(-644022591));
            return new List<ChangeSetContract>();
        }

        return contractArray.Items;
    }

    #endregion AuxSendChangesetRequests

    #region UserInfo

    /// <summary>
    /// Returns the single user info record, or null for an empty body or for a body that is not a
    /// result list.
    /// </summary>
    public UserInfoContract GetUserInfo()
    {
        string resultText = this.SendGet(ServerPath.GetUserInfoUrl(), null).GetContent();
        if (string.IsNullOrEmpty(resultText))
        {
            return null;
        }

        ApiResponse response = JsonSerializer.Parse<UserInfoContract>(resultText);
        var collection = response as ResultList<UserInfoContract>;
        if (collection == null)
        {
            LogError(StringTable.Get(-644022544));
            return null;
        }

        return collection.Items.SingleOrDefault();
    }

    /// <summary>
    /// Returns exactly what GetUserInfo returns.
    /// </summary>
    public UserInfoContract __n2a9b20f8c4ca7624a82108ef()
    {
        return this.GetUserInfo();
    }

    #endregion UserInfo

    #region Static API

    /// <summary>
    /// Posts the version, title, details and code as form fields, unsigned and without
    /// authorization. Only the path and query of the fixed URI matter, because the transport
    /// rebases every request onto the configured server. Transport exceptions reach the caller.
    /// </summary>
    public static void SendDiagnostics(string title, string details, int code)
    {
        var appInfo = ServiceLocator.Resolve<AppInfo>();
        var fields = new List<FieldChange>
        {
            new FieldChange(StringTable.Get(-644022623), appInfo == null ? StringTable.Get(-644022601) : appInfo.Version),
            new FieldChange(StringTable.Get(-644022705), title),
            new FieldChange(StringTable.Get(-644047292), details),
            new FieldChange(StringTable.Get(-644022695), code.ToString())
        };
        SanitizeFields(fields);

        var transport = new HttpTransport();
        transport.Send(new Uri(StringTable.Get(-644022673)), HttpMethod.POST, OAuthSigner.JoinParameters(fields), null);
    }

    /// <summary>
    /// Fetches the distributor list for the running version, unsigned. An empty body gives null;
    /// otherwise the body is deserialized as an array.
    /// </summary>
    public static OnlineDistributor[] GetOnlineDistributors()
    {
        var appInfo = ServiceLocator.Resolve<AppInfo>();
        string url = ServerPath.GetOnlineDistributorsUrl(appInfo.Version);

        var transport = new HttpTransport();
        HttpResult response = transport.Send(new Uri(url), HttpMethod.GET, null);
        if (string.IsNullOrEmpty(response.GetContent()))
        {
            return null;
        }

        return JsonHelper.DeserializeJson<OnlineDistributor[]>(response.GetContent());
    }

    /// <summary>
    /// Publishes the text along with two fixed form fields, unsigned. It returns the response body,
    /// or null when the body is missing or begins with a fixed marker, in which case the body is
    /// logged. ServiceException is logged and rethrown; any other exception is logged and yields
    /// null.
    /// </summary>
    public static string PublishText(string text)
    {
        var fields = new List<FieldChange>
        {
            new FieldChange(StringTable.Get(-644022783), StringTable.Get(-644022765)),
            new FieldChange(StringTable.Get(-644022326), StringTable.Get(-644022309)),
            new FieldChange(StringTable.Get(-644022289), text)
        };
        SanitizeFields(fields);

        var transport = new HttpTransport();
        try
        {
            HttpResult response = transport.Send(
                new Uri(StringTable.Get(-644022284)), HttpMethod.POST, OAuthSigner.JoinParameters(fields), null);
            if (response == null || response.GetContent() == null)
            {
                return null;
            }

            if (response.GetContent().StartsWith(StringTable.Get(-644022353)))
            {
                Logger.Write(response.GetContent(), new object[0]);
                return null;
            }

            return response.GetContent();
        }
        catch (ServiceException exception)
        {
            Logger.Write(exception.Message, new object[0]);
            throw;
        }
        catch (Exception exception)
        {
            Logger.Write(exception);
            return null;
        }
    }

    #endregion Static API

    #region AuxLog

    /// <summary>
    /// Formats the message with the arguments and writes it under a fixed log prefix.
    /// </summary>
    private static void LogError(string message, params object[] args)
    {
        Logger.Write(StringTable.Get(-644022347), string.Format(message, args));
    }

    #endregion AuxLog
}

#endregion API
