using Snippets.Storage.Entities.Models;
using Snippets.UI.ViewModels.Sidebar;
using System.Text;

/// <summary>
/// Класс для директорий
/// </summary>
internal sealed class CreateFolderAction : AddSidebarItemCommand
{
    public CreateFolderAction(SidebarElementViewModelBase parent, StorageUpdater storage) : base(parent, storage) { }

    /// <summary>
    /// Supplies the new folder's name to the base command.
    /// </summary>
    protected override string DisplayName => StringTable.Get(-644034491);

    /// <summary>
    /// Makes the base command create the new item as a folder.
    /// </summary>
    protected override SidebarItemTypeEnum ItemType => SidebarItemTypeEnum.Folder;

}
