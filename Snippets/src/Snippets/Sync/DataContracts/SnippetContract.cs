/*
 * Snippet as exchanged in sync JSON. Only key, date_added, date_modified and highlight are
 * required; other absent members keep their defaults, null for strings, arrays and nullable dates
 * and false for flags. Dates travel as long numbers rather than DateTime, and group and label
 * membership as arrays of keys.
 */
using System.Runtime.Serialization;

namespace Snippets.Sync.DataContracts
{
    [DataContract]
    public class SnippetContract
    {
        [DataMember(IsRequired = true, Name = "key")]
        public string Key { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "author")]
        public string Author { get; set; }

        [DataMember(Name = "comment")]
        public string Comment { get; set; }

        [DataMember(Name = "code")]
        public string SourceCode { get; set; }

        [DataMember(IsRequired = true, Name = "date_added")]
        public long DateAdded { get; set; }

        [DataMember(IsRequired = true, Name = "date_modified")]
        public long DateModified { get; set; }

        /// <summary>
        /// Nullable so an absent or null date_last_used or date_removed stays distinct from 0.
        /// </summary>
        [DataMember(Name = "date_last_used")]
        public long? DateLastUsed { get; set; }

        [DataMember(Name = "date_removed")]
        public long? DateRemoved { get; set; }

        [DataMember(Name = "expander_trigger")]
        public string ExpanderTrigger { get; set; }

        [DataMember(Name = "expand_exec_output")]
        public bool ExpandExecOutput { get; set; }

        [DataMember(Name = "export_filename")]
        public string ExportFileName { get; set; }

        [DataMember(Name = "is_locked")]
        public bool IsLocked { get; set; }

        [DataMember(Name = "is_starred")]
        public bool IsStarred { get; set; }

        [DataMember(Name = "related_url")]
        public string RelatedUrl { get; set; }

        [DataMember(Name = "copy_with_license")]
        public bool CopyWithLicense { get; set; }

        [DataMember(IsRequired = true, Name = "highlight")]
        public string HighlightKey { get; set; }

        [DataMember(Name = "license")]
        public string LicenseKey { get; set; }

        /// <summary>
        /// Null, not empty, when groups or labels is absent, so readers must handle both.
        /// </summary>
        [DataMember(Name = "groups")]
        public string[] GroupsKeys { get; set; }

        [DataMember(Name = "labels")]
        public string[] LabelsKeys { get; set; }
    }
}
