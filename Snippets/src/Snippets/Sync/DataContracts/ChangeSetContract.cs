/*
 * One change-set record exchanged as JSON; every member but changes is required, so deserializing
 * input that lacks any of them throws a SerializationException, while a missing changes stays
 * null.
 */
using System.Runtime.Serialization;

namespace Snippets.Sync.DataContracts
{
    [DataContract]
    public class ChangeSetContract
    {
        [DataMember(IsRequired = true, Name = "id")]
        public int ID { get; set; }

        [DataMember(IsRequired = true, Name = "datetime")]
        public long Timestamp { get; set; }

        [DataMember(IsRequired = true, Name = "obj_type")]
        public ItemKind ObjectType { get; set; }

        [DataMember(IsRequired = true, Name = "obj_key")]
        public string ObjectKey { get; set; }

        [DataMember(IsRequired = true, Name = "action")]
        public QueueOperation SyncAction { get; set; }

        [DataMember(Name = "changes")]
        public ChangeItems Changes { get; set; }
    }
}
