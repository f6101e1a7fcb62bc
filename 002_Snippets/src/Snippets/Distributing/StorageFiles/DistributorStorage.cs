using System.Xml.Serialization;

namespace Snippets.Distributing.StorageFiles
{
    /// <summary>
    /// Serializes as repeated "Pair" elements directly under "Storage", with no wrapping array
    /// element.
    /// </summary>
    public class DistributorStorage
    {
        [XmlElement("Pair")]
        public StoragePair[] Pairs { get; set; }

        public DistributorStorage() 
        {
            // Empty array keeps an empty storage non-null after construction.
            Pairs = new StoragePair[] {};
        }
    }
}
