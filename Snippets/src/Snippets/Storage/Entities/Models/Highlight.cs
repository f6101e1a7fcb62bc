/*
 * Holds a highlight entity whose Config is JSON text; MainFileType and ScopeName are read from it
 * lazily and cached. Reading either property runs ParseConfig, which fills both caches in one
 * pass, and setting Config clears them so the next read parses the new text. A value left null by
 * the parse, because the JSON lacks it or fails to parse, is parsed again on each later read.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Snippets.Storage.Entities.Models
{
    class Highlight : IEntity
    {
        public string Key { get; set; }
        public string Name { get; set; }
        private string _config;
        /// <summary>
        /// A new config drops the values read from the old one.
        /// </summary>
        public string Config
        {
            get { return _config; }
            set
            {
                _config = value;
                _mainFileType = null;
                _scopeName = null;
            }
        }
        public bool IsDefault { get; set; }
        public bool IsHidden { get; set; }

        /// <summary>
        /// Name of the field that hides (disables) a highlight.
        /// </summary>
        public const string IsHiddenKey = nameof(IsHidden);

        private string _mainFileType;
        public string MainFileType
        {
            get
            {
                if (_mainFileType == null)
                {
                    ParseConfig();
                }
                return _mainFileType;
            }
        }

        private string _scopeName;
        public string ScopeName
        {
            get
            {
                if (_scopeName == null)
                {
                    ParseConfig();
                }
                return _scopeName;
            }
        }

        private void ParseConfig()
        {
            if (string.IsNullOrEmpty(Config))
            {
                _mainFileType = null;
                _scopeName = null;
                return;
            }

            try
            {
                // The JSON reader maps the text to XML under a root element, so
                // {"model":{"type":"x"}} gives x for the first path and {"main":{"scopeName":"y"}}
                // gives y for the second.
                var configStream = new MemoryStream(Encoding.UTF8.GetBytes(Config));
                var jsonReader = JsonReaderWriterFactory.CreateJsonReader(configStream, new XmlDictionaryReaderQuotas());
                var xroot = XElement.Load(jsonReader);
                var mainModelType = xroot.XPathSelectElements(@"/root/model/type").FirstOrDefault();
                if (mainModelType != null)
                {
                    _mainFileType = mainModelType.Value;
                }

                var scopeName = xroot.XPathSelectElement(@"/root/main/scopeName");
                if (scopeName != null)
                {
                    _scopeName = scopeName.Value;
                }
            }
            catch (Exception ex)
            {
                // Bad JSON is only logged with its message; no exception leaves the method, and a
                // value not yet read stays null.
                Logger.Error(@"Couldn't parse highlight config.", new object[] { ex.Message });
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Highlight() { }

    }
}
