using System.IO;

/// <summary>
/// Streams of the resources embedded in the program.
/// </summary>
public interface EmbeddedResources
{
    /// <summary>
    /// The resource whose manifest name contains the given name, or null.
    /// </summary>
    Stream GetResourceStream(string resourceName);
}
