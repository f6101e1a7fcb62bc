/*
 * Opens an embedded resource of the executing assembly as a stream, finding it by partial name,
 * and returns null when no resource name matches.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using Snippets.Base;
using Snippets.Distributing.Updates;

/// <summary>
/// Provides streams of embedded resources.
/// </summary>
internal sealed class EmbeddedResourceProvider : EmbeddedResources
{
    /// <inheritdoc />
    public Stream GetResourceStream(string resourceName)
    {
        string name = GetResourceName(resourceName);
        if (name == null) return null;

        return Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
    }

    private static string GetResourceName(string resourceName)
    {
        string[] names = Assembly.GetExecutingAssembly().GetManifestResourceNames();
        // Substring match: if two resource names contain the text, SingleOrDefault throws instead
        // of picking one.
        return names.SingleOrDefault(name => name.Contains(resourceName));
    }
}
