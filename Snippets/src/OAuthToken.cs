/// <summary>
/// An OAuth token and its secret. The settings keep it in the same "name=value&amp;name=value"
/// form the sign-in replies have, so ToString and Parse round-trip.
/// </summary>
internal sealed class OAuthToken
{
    public string Token { get; set; }

    public string Secret { get; set; }

    public string GetToken()
    {
        return Token;
    }

    /// <summary>
    /// Access is granted when the reply carried both the token and its secret.
    /// </summary>
    public bool IsAccessGranted()
    {
        return !string.IsNullOrEmpty(Token) && !string.IsNullOrEmpty(Secret);
    }

    public override string ToString()
    {
        return string.Format("{0}={1}&{2}={3}", KeyNames.Authenticated.RequestTokenKey, Token, KeyNames.Authenticated.TokenSecretKey, Secret);
    }

    public static OAuthToken Parse(string text)
    {
        return new OAuthToken { Token = QueryStringParser.GetTokenFromQuery(text), Secret = QueryStringParser.GetTokenSecretFromQuery(text) };
    }
}
