using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Signs an OAuth signature base string with HMAC-SHA1; the key is the encoded consumer secret
/// and the encoded token secret joined by "&amp;".
/// </summary>
internal static class RequestSigner
{
    /// <summary>
    /// The oauth_signature_method the signatures are made with.
    /// </summary>
    public const string SignatureMethod = "HMAC-SHA1";

    public static string Sign(string baseString, ClientSettings settings, string tokenSecret)
    {
        string key = Sanitizer.Encode(settings.ConsumerSecret) + "&" + Sanitizer.Encode(tokenSecret);
        using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(key)))
        {
            return Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString)));
        }
    }
}
