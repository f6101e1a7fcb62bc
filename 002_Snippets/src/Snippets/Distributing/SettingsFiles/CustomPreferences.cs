using System.Xml.Serialization;

namespace Snippets.Distributing.SettingsFiles
{
    public class CustomPreferences
    {
        /// <summary>
        /// Starts with an empty array, so code that reads Pairs never meets null when no Pair
        /// elements are present.
        /// </summary>
        public CustomPreferences()
        {
            this.Pairs = new Preference[0];
        }

        [XmlElement("Pair")]
        public Preference[] Pairs { get; set; }
    }
}
