using System;

namespace Snippets.Distributing.SettingsFiles
{
    /// <summary>
    /// Export filter; each group, highlight and label list pairs with its own selection rule.
    /// </summary>
    public class StandardFilter
    {
        /// <summary>
        /// Whether or not snippets must have a tab trigger assigned to export
        /// </summary>
        public bool HasTabTrigger { get; set; }

        /// <summary>
        /// Whether or not snippets are starred to export
        /// </summary>
        public bool AreStarred { get; set; }

        /// <summary>
        /// Filter selection rule for the filter groups
        /// </summary>
        public DistributorFilterSelectionTypeEnum GroupsFilterType { get; set; }

        /// <summary>
        /// Array of the keys of the selected groups to use in the filter
        /// </summary>
        public String[] FilteredGroups { get; set; }

        /// <summary>
        /// Filter selection rule for the filter highlights
        /// </summary>
        public DistributorFilterSelectionTypeEnum HighlightsFilterType { get; set; }

        /// <summary>
        /// Array of the keys of the selected highlights to use in the filter
        /// </summary>
        public String[] FilteredHighlights { get; set; }

        /// <summary>
        /// Filter selection rule for the filter labels
        /// </summary>
        public DistributorFilterSelectionTypeEnum LabelsFilterType { get; set; }

        /// <summary>
        /// Array of the keys of the selected labels to use in the filter
        /// </summary>
        public String[] FilteredLabels { get; set; }

        public StandardFilter()
        {
            // By default only snippets with a tab trigger pass, starring is not required, and
            // empty exclude lists exclude nothing.
            HasTabTrigger = true;
            AreStarred = false;
            GroupsFilterType = DistributorFilterSelectionTypeEnum.Exclude;
            // Empty arrays rather than null, so callers can enumerate without checks.
            FilteredGroups = new String[] {};
            HighlightsFilterType = DistributorFilterSelectionTypeEnum.Exclude;
            FilteredHighlights = new String[] {};
            LabelsFilterType = DistributorFilterSelectionTypeEnum.Exclude;
            FilteredLabels = new String[] {};
        }
    }
}
