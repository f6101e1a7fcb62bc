namespace Snippets.UI.Commands
{
    /// <summary>
    /// How a dragged element lands on the sidebar item under the pointer. None while nothing is
    /// dragged over an item; NoDrop and Add are the feedback for dragged snippets; PutInto,
    /// InsertBefore and InsertAfter are the drops of a dragged sidebar element.
    /// </summary>
    public enum SidebarItemDroppingTypeEnum
    {
        None,
        NoDrop,
        Add,
        PutInto,
        InsertBefore,
        InsertAfter
    }
}
