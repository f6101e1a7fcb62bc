/*
 * Turns JSON text or a stream into objects of a requested type with DataContractJsonSerializer,
 * keeping one serializer per type in a cache. Text is first encoded as UTF-8 into a memory stream,
 * then read the same way as a stream.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

internal static class JsonHelper
{
    /// <summary>
    /// Keyed by target type and shared across threads, which the concurrent dictionary allows.
    /// </summary>
    private static readonly ConcurrentDictionary<Type, DataContractJsonSerializer> Map = new ConcurrentDictionary<Type, DataContractJsonSerializer>();

    /// <summary>
    /// A dictionary is read from a JSON object (name -> value), as the change sets send their
    /// changes.
    /// </summary>
    private static DataContractJsonSerializer GetSerializer(Type type)
    {
        return Map.GetOrAdd(type, new DataContractJsonSerializer(type, new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true }));
    }

    public static T DeserializeJson<T>(string jsonString)
    {
        return DeserializeJsonStream<T>(new MemoryStream(Encoding.UTF8.GetBytes(jsonString)));
    }

    public static T DeserializeJsonStream<T>(Stream value)
    {
        DataContractJsonSerializer serializer = GetSerializer(typeof(T));
        return (T)serializer.ReadObject(value);
    }
}
