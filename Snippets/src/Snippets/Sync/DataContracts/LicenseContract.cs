/*
 * License as exchanged in sync JSON; key, name and content are all required, and content fills
 * Text.
 */
using System.Runtime.Serialization;

namespace Snippets.Sync.DataContracts
{
    [DataContract]
    public class LicenseContract
    {
        [DataMember(IsRequired = true, Name = "key")]
        public string Key { get; set; }

        [DataMember(IsRequired = true, Name = "name")]
        public string Name { get; set; }

        [DataMember(IsRequired = true, Name = "content")]
        public string Text { get; set; }
    }
}
