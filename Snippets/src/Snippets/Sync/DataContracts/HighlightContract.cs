/*
 * Highlight as exchanged in sync JSON; key and name must be present, config may be absent and stay
 * null, and missing is_default or is_hidden read as false.
 */
using System.Runtime.Serialization;

namespace Snippets.Sync.DataContracts
{
    [DataContract]
    public class HighlightContract
    {
        [DataMember(IsRequired = true, Name = "key")]
        public string Key { get; set; }

        [DataMember(IsRequired = true, Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "config")]
        public string Config { get; set; }

        [DataMember(Name = "is_default")]
        public bool IsDefault { get; set; }

        [DataMember(Name = "is_hidden")]
        public bool IsHidden { get; set; }
    }
}
