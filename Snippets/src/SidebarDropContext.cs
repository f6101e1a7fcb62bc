/*
 * Describes one sidebar drag-and-drop: the dragged element, the element it was dropped on, and the
 * drop position.
 */
using Snippets.UI.Commands;
using Snippets.UI.ViewModels.Sidebar;

internal sealed class SidebarDropContext
{
    public SidebarElementViewModelBase Source;

    public SidebarElementViewModelBase Target;

    public SidebarItemDroppingTypeEnum DropType;
}
