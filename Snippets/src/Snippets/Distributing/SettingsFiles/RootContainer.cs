using System.Xml.Serialization;

namespace Snippets.Distributing.SettingsFiles
{
    /// <summary>
    /// XML root element is "Distributor", the same name the storage container uses; the two file
    /// kinds differ only by their child elements.
    /// </summary>
    [XmlRoot("Distributor")]
    public class RootContainer
    {
        /// <summary>
        /// Distributor's class name to identify distributor that settings belongs to
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Wether or not to sync snippets by master distributor
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Filter to use to match snippets to export
        /// </summary>
        public StandardFilter Filter { get; set; }

        /// <summary>
        /// Preferenes specified by the user
        /// </summary>
        public CustomPreferences CustomPreferences { get; set; }

        public RootContainer()
        {
            // Defaults give a disabled distributor with an empty filter and preferences, so a file
            // missing these elements still yields non-null members.
            Id = string.Empty;
            Enabled = false;
            Filter = new StandardFilter();
            CustomPreferences = new CustomPreferences();
        }
    }
}
