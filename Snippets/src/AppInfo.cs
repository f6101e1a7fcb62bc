using System;
using Snippets.Base;

/// <summary>
/// The program's version and web site.
/// </summary>
public abstract class AppInfo
{
    /// <summary>
    /// A const is copied into every assembly that uses it at compile time.
    /// </summary>
    public const string JustSnippetsLink = ServerPath.SnippetsMeHomePage;

    public abstract Version GetProductVersion();

    public string GetProductVersionText()
    {
        return GetProductVersion().ToString();
    }

    public string GetVersion()
    {
        return GetProductVersionText();
    }

    public string Version
    {
        get { return GetProductVersionText(); }
    }
}
