using System;
using System.Collections.Generic;
using System.Linq;
using Snippets.Sync.DataContracts;
using Snippets.Sync.HttpRequests;
using Xunit;

public class SyncSigningTests
{
    [Fact]
    public void SignatureBaseListsTheSortedParametersAndTheHeaderStopsAtItsHiddenFormat()
    {
        var token = new OAuthToken { Token = "tok", Secret = "sec" };
        var fields = new List<FieldChange> { new FieldChange("q", "a%20b") };

        string baseString = OAuthSigner.BuildRequestString("http://127.0.0.1:8770/s.reset", HttpMethod.GET, ClientSettings.Default, "1700000000", "1234567", token, fields);
        string header = OAuthSigner.BuildAuthorizationHeader("1234567", "1700000000", ClientSettings.Default, token, RequestSigner.Sign(baseString, ClientSettings.Default, token.Secret));

        // Parameters sorted by name; the caller's nonce and timestamp are signed, and the consumer
        // id is a hidden string.
        Assert.Equal("GET&http%3A%2F%2F127.0.0.1%3A8770%2Fs.reset&" + Sanitizer.Encode("oauth_consumer_key=-644024194&oauth_nonce=1234567"
            + "&oauth_signature_method=HMAC-SHA1&oauth_timestamp=1700000000&oauth_token=1700000000&oauth_token=tok&q=a%20b"), baseString);
        // The header's prefix, parameter format and separator are hidden strings: the stand-in's
        // texts carry none of the seven parameters, so the job stops here.
        Assert.Equal("-644024249" + string.Join("-644041604", Enumerable.Repeat("-644024210", 7)), header);
    }

    [Fact]
    public void ServiceRepliesAreReadAsResultListsOrErrors()
    {
        var labels = (ResultList<LabelContract>)JsonSerializer.Parse<LabelContract>("{\"items\":[{\"key\":\"k1\",\"name\":\"Work\"}]}");
        Assert.Equal("Work", labels.Items.Single().Name);
        Assert.Equal("boom", ((ErrorResponse)JsonSerializer.Parse<string>("{\"error\":\"boom\"}")).ErrorMessage);
        Assert.Null(JsonSerializer.Parse<string>("oauth_token=a&oauth_token_secret=b"));
        Assert.False(JsonSerializer.IsError("oauth_token=a&oauth_token_secret=b"));
        Assert.True(JsonSerializer.IsError("{\"code\":1,\"message\":\"not signed in\"}"));
        // XmlApiError reads the error code at a hidden XPath; the stand-in's text is a number, not
        // a path to an element, so reading a structured error stops there.
        Assert.Throws<InvalidOperationException>(() => JsonSerializer.Parse<string>("{\"code\":1,\"message\":\"not signed in\"}"));
    }
}
