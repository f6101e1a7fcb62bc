/*
 * Sidebar item as exchanged in sync JSON; the type travels as the int item_type, and Type is an
 * unserialized enum view over it.
 */
using System.Runtime.Serialization;

namespace Snippets.Sync.DataContracts
{
    [DataContract]
    public class SidebarItemContract
    {
        [DataMember(IsRequired = true, Name = "key")]
        public string Key { get; set; }

        [DataMember(Name = "parent")]
        public string ParentKey { get; set; }

        [DataMember(IsRequired = true, Name = "index")]
        public int Index { get; set; }

        [DataMember(IsRequired = true, Name = "name")]
        public string Name { get; set; }

        [DataMember(IsRequired = true, Name = "item_type")]
        public int _Type { get; set; }

        [DataMember(Name = "filter_sql_where")]
        public string SmartGroupFilter { get; set; }

        /// <summary>
        /// Casts without checking, so an item_type with no enum member passes through as its
        /// number; setting Type writes _Type, which is what gets serialized.
        /// </summary>
        public Storage.Entities.Models.SidebarItemTypeEnum Type
        {
            get
            {
                return (Storage.Entities.Models.SidebarItemTypeEnum)_Type;
            }
            set
            {
                _Type = (int)value;
            }
        }
    }
}
