/*
 * Turns an arbitrary change object into an XML string and back by wrapping it in a
 * ChangesContainer. Both directions share one static serializer and map null or empty input to
 * null.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Snippets.Sync.SyncQueueSerialization;

internal sealed class SyncChangeSerializer
{
    /// <summary>
    /// Built once and shared, so the serializer is not rebuilt on each call.
    /// </summary>
    private static readonly XmlSerializer serializer = new XmlSerializer(typeof (ChangesContainer));
    /// <summary>
    /// A single empty prefix and namespace pair keeps the default xsi and xsd namespace
    /// declarations out of the output.
    /// </summary>
    private static readonly XmlSerializerNamespaces emptyNamespaces = new XmlSerializerNamespaces(new[]
    {
        new XmlQualifiedName(string.Empty, string.Empty)
    });

    public static string SerializeChanges(object changes)
    {
        // Null and the empty string both give null, matching what DeserializeChanges returns for
        // null or empty text.
        if (changes == null || (changes is string && string.IsNullOrEmpty((string) changes)))
        {
            return null;
        }

        using (var stream = new MemoryStream())
        {
            serializer.Serialize(stream, new ChangesContainer { Data = changes }, emptyNamespaces);
            // The stream is rewound after writing; without this, ReadToEnd would start at the end
            // and return an empty string.
            stream.Position = 0L;
            return new StreamReader(stream).ReadToEnd();
        }
    }

    public static object DeserializeChanges(string xml)
    {
        if (string.IsNullOrEmpty(xml))
        {
            return null;
        }

        using (var stream = new MemoryStream())
        {
            // The string is written as UTF-8, the encoding its declaration names.
            var bytes = Encoding.UTF8.GetBytes(xml);
            stream.Write(bytes, 0, bytes.Length);
            stream.Position = 0L;
            return ((ChangesContainer) serializer.Deserialize(stream)).Data;
        }
    }
}
