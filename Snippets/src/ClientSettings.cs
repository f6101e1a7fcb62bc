/// <summary>
/// The OAuth consumer the client signs as, one instance per service environment; OAuthSigner
/// tells them apart by reference. Default is the one the program uses.
/// </summary>
internal sealed class ClientSettings
{
    public static readonly ClientSettings Production = new ClientSettings();
    public static readonly ClientSettings Staging = new ClientSettings();
    public static readonly ClientSettings Development = new ClientSettings();
    public static readonly ClientSettings Default = Production;

    private ClientSettings()
    {
    }

    /// <summary>
    /// The first half of the signing key. No consumer secret is in the code, so it is empty.
    /// </summary>
    public string ConsumerSecret
    {
        get { return string.Empty; }
    }
}
