using System.Xml.Serialization;

namespace Snippets.Distributing.StorageFiles
{
    /// <summary>
    /// Shares the "Distributor" root name with the settings container but holds key-value storage
    /// instead of settings.
    /// </summary>
    [XmlRoot("Distributor")]
    public class RootContainer
    {
        /// <summary>
        /// Distributor's class name to identify distributor that settings belongs to
        /// </summary>
        public string Id { get; set; }

        [XmlElement("Storage")]
        public DistributorStorage DistributorStorage { get; set; }

        public RootContainer()
        {
            // An empty Id and an empty storage block until the owner assigns them.
            Id = string.Empty;
            DistributorStorage = new DistributorStorage();
        }
    }
}
