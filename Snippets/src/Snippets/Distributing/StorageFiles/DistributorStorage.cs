using System.Xml.Serialization;

namespace Snippets.Distributing.StorageFiles
{
    /// <summary>
    /// Serializes as repeated "Pair" elements directly under "Storage", with no wrapping array
    /// element.
    /// </summary>
    public class DistributorStorage
    {
        private StoragePair[] _pairs;

        /// <summary>
        /// Reading a file with no Pair elements sets null, which is kept as an empty array.
        /// </summary>
        [XmlElement("Pair")]
        public StoragePair[] Pairs { get { return _pairs; } set { _pairs = value ?? new StoragePair[] {}; } }

        public DistributorStorage() 
        {
            // Empty array keeps an empty storage non-null after construction.
            Pairs = new StoragePair[] {};
        }
    }
}
