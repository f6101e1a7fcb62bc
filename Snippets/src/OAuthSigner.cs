/*
 * Builds OAuth-style signature base strings and an Authorization header value. Each builder starts
 * from the standard oauth_* pairs, adds its own extra pairs, sorts them with ParameterComparer and
 * joins them as name=value&name=value. It then returns "METHOD&encodedUrl&encodedParams", where
 * the URL has been normalized by HashedUrlComparibleFormFromUri. The consumer key comes from
 * ClientIdFor, which recognizes only the three known ClientSettings instances. The signature
 * computed by the caller is then passed to BuildAuthorizationHeader or FormatParameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

sealed class OAuthSigner
{
    /// <summary>
    /// Values are joined raw, in list order, with no encoding of their own, so callers sort first
    /// and encode the joined string once. An empty list yields an empty string.
    /// </summary>
    public static string JoinParameters(List<FieldChange> nameValuePairs)
    {
        var list = new List<string>();
        for (int i = 0; i < nameValuePairs.Count; i++)
        {
            list.Add(string.Format("{0}={1}", nameValuePairs[i].Name, nameValuePairs[i].Value));
        }
        return string.Join("&", list);
    }
    static string HashedUrlComparibleFormFromUri(string uri)
    {
        var uriToWorkWith = new Uri(uri);
        var formedUri = string.Format("{0}://{1}", uriToWorkWith.Scheme, uriToWorkWith.Host);
        // The port is kept only when it is not the scheme's default. For example, http on 80 and
        // https on 443 drop it, while http on 8080 gets ":8080" after the host.
        if (!(uriToWorkWith.Scheme == "http" && uriToWorkWith.Port == 80))
        {
            if (!(uriToWorkWith.Scheme == "https" && uriToWorkWith.Port == 443))
                formedUri += ":" + uriToWorkWith.Port;
        }
        // AbsolutePath excludes the query and fragment, so only parameters supplied in the lists
        // enter the signature.
        formedUri += uriToWorkWith.AbsolutePath;
        return formedUri;
    }

    /// <summary>
    /// Returns the shared pairs unsorted; every caller appends its extras and sorts afterwards.
    /// </summary>
    static List<FieldChange> GetOAuthStandardParameterPairs(ClientSettings consumerTokens, string timestamp, string nonce)
    {
        return new List<FieldChange>
        {
            new FieldChange("oauth_nonce", nonce),
            new FieldChange("oauth_consumer_key", ClientIdFor(consumerTokens)),
            new FieldChange("oauth_token", timestamp),
            new FieldChange("oauth_timestamp", timestamp),
            new FieldChange("oauth_signature_method", RequestSigner.SignatureMethod)
        };
    }
    public static string FormatParameter(string name, string signature)
    {
        // The template comes from StringTable. Only the signature passes through Sanitizer.Encode;
        // the name is inserted as given.
        return string.Format(StringTable.Get(-644024121), name, StringTable.Get(-644024111), Sanitizer.Encode(signature));
    }
    public static string FormatTokenParameter(string name, OAuthToken token)
    {
        return string.Format(StringTable.Get(-644024065), name, KeyNames.Authenticated.RequestTokenKey, token.GetToken());
    }
    /// <summary>
    /// signatureBase receives the joined, unencoded parameter string, while the return value is the
    /// full encoded base string for a POST.
    /// </summary>
    public static string BuildSignedPost(Uri destination, ClientSettings consumerTokens, string timestamp, string nonce, out string signatureBase)
    {
        var nvpList = GetOAuthStandardParameterPairs(consumerTokens, timestamp, nonce);
        nvpList.Add(new FieldChange("oauth_version", "unspecified"));
        // Sorting must come after every Add, or the appended pair would sit out of order and
        // change the signature.
        nvpList.Sort(new ParameterComparer());
        signatureBase = JoinParameters(nvpList);
        return string.Format("{0}&{1}&{2}", HttpMethod.POST, Sanitizer.Encode(HashedUrlComparibleFormFromUri(destination.ToString())), Sanitizer.Encode(signatureBase));
    }
    /// <summary>
    /// Same flow as BuildSignedPost, but adds the request token and a verifier pair instead of
    /// oauth_version.
    /// </summary>
    public static string BuildSignedPostWithToken(Uri destination, ClientSettings consumerTokens, string timestamp, string nonce, OAuthToken token, string verifier, out string signatureBase)
    {
        var nvpList = GetOAuthStandardParameterPairs(consumerTokens, timestamp, nonce);
        nvpList.Add(new FieldChange(KeyNames.Authenticated.RequestTokenKey, token.GetToken()));
        nvpList.Add(new FieldChange(StringTable.Get(-644024134), verifier));
        nvpList.Sort(new ParameterComparer());
        signatureBase = JoinParameters(nvpList);
        return string.Format("{0}&{1}&{2}", HttpMethod.POST, Sanitizer.Encode(HashedUrlComparibleFormFromUri(destination.ToString())), Sanitizer.Encode(signatureBase));
    }
    /// <summary>
    /// The destination string is parsed with new Uri, so a relative or malformed string throws
    /// UriFormatException.
    /// </summary>
    public static string BuildRequestString(string destination, HttpMethod type, ClientSettings consumerTokens, string timestamp, string nonce, OAuthToken token, List<FieldChange> data)
    {
        var nvpList = GetOAuthStandardParameterPairs(consumerTokens, timestamp, nonce);
        nvpList.Add(new FieldChange(KeyNames.Authenticated.RequestTokenKey, token.GetToken()));
        // A null data list is treated as no extra pairs. Extra pairs are mixed in by the sort, not
        // kept at the end.
        nvpList.AddRange(data ?? new List<FieldChange>());
        nvpList.Sort(new ParameterComparer());
        return string.Format("{0}&{1}&{2}", type, Sanitizer.Encode(HashedUrlComparibleFormFromUri(destination)), Sanitizer.Encode(JoinParameters(nvpList)));
    }
    /// <summary>
    /// Entries are appended in a fixed order, unsorted, each built from one StringTable template
    /// and divided by one StringTable separator. Only the signature passes through
    /// Sanitizer.Encode.
    /// </summary>
    public static string BuildAuthorizationHeader(string nonce, string timestamp, ClientSettings consumerTokens, OAuthToken token, string signature)
    {
        var result = new StringBuilder(StringTable.Get(-644024249));
        result.Append(string.Format(StringTable.Get(-644024210), "oauth_consumer_key", ClientIdFor(consumerTokens)));
        result.Append(StringTable.Get(-644041604));
        result.Append(string.Format(StringTable.Get(-644024210), "oauth_token", timestamp));
        result.Append(StringTable.Get(-644041604));
        result.Append(string.Format(StringTable.Get(-644024210), "oauth_signature_method", RequestSigner.SignatureMethod));
        result.Append(StringTable.Get(-644041604));
        result.Append(string.Format(StringTable.Get(-644024210), "oauth_timestamp", timestamp));
        result.Append(StringTable.Get(-644041604));
        result.Append(string.Format(StringTable.Get(-644024210), "oauth_nonce", nonce));
        result.Append(StringTable.Get(-644041604));
        result.Append(string.Format(StringTable.Get(-644024210), KeyNames.Authenticated.RequestTokenKey, token.GetToken()));
        result.Append(StringTable.Get(-644041604));
        result.Append(string.Format(StringTable.Get(-644024210), StringTable.Get(-644024111), Sanitizer.Encode(signature)));
        return result.ToString();
    }
    /// <summary>
    /// Compares with == against the three known settings instances. Any other instance, including
    /// null, throws NotImplementedException.
    /// </summary>
    static string ClientIdFor(ClientSettings consumerTokens)
    {
        if (consumerTokens == ClientSettings.Production)
            return StringTable.Get(-644024194);
        if (consumerTokens == ClientSettings.Staging)
            return StringTable.Get(-644024306);
        if (consumerTokens == ClientSettings.Development)
            return StringTable.Get(-644024290);
        throw new NotImplementedException(StringTable.Get(-644024275));
    }
}
