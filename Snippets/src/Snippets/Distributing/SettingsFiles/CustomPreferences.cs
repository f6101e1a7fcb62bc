using System.Xml.Serialization;

namespace Snippets.Distributing.SettingsFiles
{
    public class CustomPreferences
    {
        /// <summary>
        /// Starts with an empty array. Reading a file with no Pair elements sets Pairs to null,
        /// which the setter turns into an empty array, so code that reads Pairs never meets null.
        /// </summary>
        public CustomPreferences()
        {
            this.Pairs = new Preference[0];
        }

        private Preference[] _pairs;

        [XmlElement("Pair")]
        public Preference[] Pairs { get { return _pairs; } set { _pairs = value ?? new Preference[0]; } }
    }
}
