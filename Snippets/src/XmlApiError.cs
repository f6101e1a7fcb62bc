/*
 * Builds an API error from an XML element by reading a numeric code and a text through XPath. A
 * missing element is logged and leaves its property unset.
 */
using System;
using System.Xml.Linq;
using System.Xml.XPath;
using Snippets.Sync.HttpRequests;

internal sealed class XmlApiError : ApiResponse
{
    public XmlApiError(XElement element)
    {
        XElement codeElement = element.XPathSelectElement(StringTable.Get(-644023253));
        if (codeElement == null)
        {
            Logger.Write(StringTable.Get(-644023244), new object[0]);
            // Without a code element the text is not read either, so ErrorText stays null.
            return;
        }

        int code;
        // An empty or non-numeric code leaves ApiError at its default value without logging. A
        // number outside ApiErrorEnum is logged and mapped to Unknown.
        if (!string.IsNullOrEmpty(codeElement.Value) && int.TryParse(codeElement.Value, out code))
        {
            if (Enum.IsDefined(typeof(ApiErrorEnum), code))
            {
                this.ApiError = (ApiErrorEnum)code;
            }
            else
            {
                Logger.Write(StringTable.Get(-644022813), code);
                this.ApiError = ApiErrorEnum.Unknown;
            }
        }

        XElement textElement = element.XPathSelectElement(StringTable.Get(-644022862));
        if (textElement == null)
        {
            Logger.Write(StringTable.Get(-644022970), new object[0]);
            return;
        }

        if (!string.IsNullOrEmpty(textElement.Value))
        {
            this.ErrorText = textElement.Value;
        }
    }

    public ApiErrorEnum ApiError { get; private set; }

    public string ErrorText { get; private set; }
}
