namespace Snippets.Storage.Entities.Models
{
    /// <summary>
    /// Sidebar group entity; Type_Int is the stored form of Type.
    /// </summary>
    class SidebarItem : IEntity
    {
        public string Key { get; set; }
        public string ParentKey { get; set; }
        public int Index { get; set; }
        public string Name { get; set; }
        public int Type_Int { get; set; }
        public bool IsExpanded { get; set; }
        /// <summary>
        /// Name of the field that only records how the sidebar shows the item.
        /// </summary>
        public const string IsExpandedKey = nameof(IsExpanded);
        /// <summary>
        /// Filter text for smart groups.
        /// </summary>
        public string SmartGroupFilter { get; set; }

        /// <summary>
        /// Casts without range checks, so an unknown stored number yields an undefined enum value.
        /// </summary>
        public SidebarItemTypeEnum Type
        {
            get
            {
                return (SidebarItemTypeEnum) Type_Int;
            }
            set
            {
                Type_Int = (int) value;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SidebarItem() {}
    }
}
