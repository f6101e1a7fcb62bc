using System.Text;

/// <summary>
/// Percent-encoding of request text (RFC 3986, as OAuth signs it): letters, digits and "-._~"
/// stay, every other UTF-8 byte becomes %XX. The result is plain ASCII, so form bodies keep
/// every character and "&amp;", "=" or "+" inside a value cannot split it.
/// </summary>
internal static class Sanitizer
{
    /// <summary>
    /// A field name or value before it is joined, signed and sent; null gives an empty string.
    /// </summary>
    public static string Sanitize(string text)
    {
        return Encode(text);
    }

    public static string Encode(string text)
    {
        var result = new StringBuilder();
        foreach (byte b in Encoding.UTF8.GetBytes(text ?? string.Empty))
        {
            char c = (char)b;
            if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '.' || c == '_' || c == '~')
            {
                result.Append(c);
            }
            else
            {
                result.Append('%').Append(b.ToString("X2"));
            }
        }

        return result.ToString();
    }
}
