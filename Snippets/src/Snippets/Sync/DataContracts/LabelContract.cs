/*
 * Label as exchanged in sync JSON; both key and name are required on deserialization.
 */
using System.Runtime.Serialization;

namespace Snippets.Sync.DataContracts
{
    [DataContract]
    public class LabelContract
    {
        [DataMember(IsRequired = true, Name = "key")]
        public string Key { get; set; }

        [DataMember(IsRequired = true, Name = "name")]
        public string Name { get; set; }
    }
}
