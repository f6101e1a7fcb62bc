namespace Snippets.Storage.Entities.Models
{
    /// <summary>
    /// Kind of a sidebar item, stored as a number (SidebarItem.Type_Int, demo data "itemType", sync
    /// "item_type"). A folder holds other sidebar items, a group holds snippets. Menu (the tray menu
    /// nests the children) and Root (children are kept when it is removed) name the same kind as
    /// Folder.
    /// </summary>
    public enum SidebarItemTypeEnum
    {
        Folder = 0,
        Group = 1,
        Menu = Folder,
        Root = Folder
    }
}
