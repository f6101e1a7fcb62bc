/*
 * Snippet entity whose dates are kept in UTC in the _Utc properties; DateAdded, DateModified,
 * DateLastUsed and DateRemoved are views over them that convert through DateTimeUtils on every
 * access and hold no state of their own. Setting a view stores the UTC conversion, so both forms
 * always read from the same field.
 */
using System;

namespace Snippets.Storage.Entities.Models
{
    class Snippet : IEntity
    {
        public string Key { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }
        public string Author { get; set; }
        public string SourceCode { get; set; }
        /// <summary>
        /// These two are not nullable, so a new instance starts at DateTime.MinValue until they are
        /// set.
        /// </summary>
        public DateTime DateAdded_Utc { get; set; }
        public DateTime DateModified_Utc { get; set; }
        public DateTime? DateLastUsed_Utc { get; set; }
        public DateTime? DateRemoved_Utc { get; set; }
        public string ExpanderTrigger { get; set; }
        public bool ExpandExecOutput { get; set; }
        public string ExportFileName { get; set; }
        public bool IsLocked { get; set; }
        public bool IsStarred { get; set; }
        public string RelatedUrl { get; set; }
        public bool CopyWithLicense { get; set; }
        public string HighlightKey { get; set; }
        public string LicenseKey { get; set; }
         
        public DateTime DateAdded
        {
            get
            {
                return DateTimeUtils.ToLocalTimeGuaranteed(DateAdded_Utc);
            }
            set
            {
                DateAdded_Utc = DateTimeUtils.ToUtcTimeGuaranteed(value);
            }
        }

        public DateTime DateModified
        {
            get
            {
                return DateTimeUtils.ToLocalTimeGuaranteed(DateModified_Utc);
            }
            set
            {
                DateModified_Utc = DateTimeUtils.ToUtcTimeGuaranteed(value);
            }
        }

        /// <summary>
        /// Uses the nullable forms of the conversions, so the optional dates keep their null
        /// through both directions.
        /// </summary>
        public DateTime? DateLastUsed
        {
            get
            {
                return DateTimeUtils.ToLocalTimeGuaranteed(DateLastUsed_Utc);
            }
            set
            {
                DateLastUsed_Utc = DateTimeUtils.ToUtcTimeGuaranteed(value);
            }
        }

        public DateTime? DateRemoved
        {
            get
            {
                return DateTimeUtils.ToLocalTimeGuaranteed(DateRemoved_Utc);
            }
            set
            {
                DateRemoved_Utc = DateTimeUtils.ToUtcTimeGuaranteed(value);
            }
        }

        /// <summary>
        /// Derived from DateRemoved with no setter, so trashing or restoring a snippet is done by
        /// setting or clearing that date; there is no separate flag to keep in step.
        /// </summary>
        public bool IsInTrash
        {
            get
            {
                return DateRemoved != null;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Snippet() { }
    }
}
