using Snippets.Storage.Entities.Models;
using Snippets.UI.ViewModels.Sidebar;


/// <summary>
/// The sidebar command that adds a new group.
/// </summary>
internal sealed class CreateGroupAction : AddSidebarItemCommand {
    public CreateGroupAction(SidebarElementViewModelBase parent, StorageUpdater storage) : base(parent, storage) { }

    /// <summary>
    /// Resolved from the string table on every read rather than stored.
    /// </summary>
    protected override string              DisplayName { get { return StringTable.Get(-644034474); } }
    /// <summary>
    /// Tells the base command the new item is a group.
    /// </summary>
    protected override SidebarItemTypeEnum ItemType    { get { return SidebarItemTypeEnum.Group;         } }
}
