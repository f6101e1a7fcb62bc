using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Snippets.Sync.DataContracts;

namespace Snippets.Sync.HttpRequests
{
    /// <summary>
    /// Reads the sync service's JSON replies: {"items":[...]} is a ResultList, {"error":"text"} an
    /// ErrorResponse, any other JSON object a structured error that XmlApiError reads from the
    /// object's XML form. Text that is not a JSON object (empty, or the "name=value&amp;..." token
    /// replies) is no reply at all: Parse gives null and IsError false.
    /// </summary>
    internal static class JsonSerializer
    {
        public static ApiResponse Parse<T>(string text)
        {
            XElement root = ToXml(text);
            if (root == null)
            {
                return null;
            }

            if (root.Element("items") != null)
            {
                return new ResultList<T>(JsonHelper.DeserializeJson<OkResponseContract<T>>(text).Items);
            }

            XElement message = root.Element("error");
            if (message != null && (string)message.Attribute("type") == "string")
            {
                return new ErrorResponse(message.Value);
            }

            return new XmlApiError(root);
        }

        public static bool IsError(string text)
        {
            XElement root = ToXml(text);
            return root != null && root.Element("items") == null;
        }

        private static XElement ToXml(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            try
            {
                using (XmlDictionaryReader reader = JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(text), XmlDictionaryReaderQuotas.Max))
                {
                    XElement root = XElement.Load(reader);
                    return (string)root.Attribute("type") == "object" ? root : null;
                }
            }
            catch (XmlException)
            {
                return null;
            }
        }
    }
}
