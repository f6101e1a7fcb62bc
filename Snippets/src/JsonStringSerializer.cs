/*
 * Escapes text as a JSON string body: it serializes the text, then drops the surrounding quotes,
 * so a"b serializes to "a\"b" and is returned as a\"b.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;

internal sealed class JsonStringSerializer
{
	private static readonly DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(String));

	public static string ToJsonString(string text)
	{
		var stream = new MemoryStream();
		serializer.WriteObject(stream, text);

		stream.Position = 0;
		var streamReader = new StreamReader(stream);

		var returnedJson = streamReader.ReadToEnd();
		return returnedJson.Substring(1, returnedJson.Length - 2);
	}
}
