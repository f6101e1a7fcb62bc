/*
 * Validates and applies drag-and-drop moves in the sidebar. CanExecute and Execute both read a
 * SidebarDropContext. A label dropped on another label becomes a confirmed merge handed to
 * AppShell.MergeLabelsCommand, while folders and other items are re-parented or reordered.
 * Ordering is handled by reading a parent's children from the repository sorted by index, editing
 * them as a list of keys, and writing them back as 0-based positions inside one storage
 * transaction committed at the end. PersistChildOrder and GetNextIndex expose the same ordering
 * helpers to other callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Snippets.Storage;
using Snippets.Storage.Entities.Models;
using Snippets.UI.Commands;
using Snippets.UI.ViewModels;
using Snippets.UI.ViewModels.Domain;
using Snippets.UI.ViewModels.Sidebar;
using Snippets.UI.Views;

internal sealed class SidebarItemDropCommand : MainWindowCommandBase
{
    public SidebarItemDropCommand(MainWindowViewModel vm) : base(vm)
    {
    }

    public override bool CanExecute(object parameter)
    {
        // The parameter must be a SidebarDropContext; any other object makes the cast throw.
        SidebarDropContext payload = (SidebarDropContext)parameter;

        SidebarElementViewModelBase source = payload.Source;
        SidebarElementViewModelBase target = payload.Target;
        if (source == target)
        {
            return false;
        }

        // Labels have no drop positions: a label may only be dropped onto another label, which is
        // treated as a merge.
        if (source is LabelViewModel)
        {
            return target is LabelViewModel;
        }

        // Refuses moving a folder or the library into its own subtree, which would make it its own
        // ancestor.
        if (CheckIfTheFolderWasDroppingToItsChild(source, target))
        {
            return false;
        }

        if (payload.DropType == SidebarItemDroppingTypeEnum.PutInto)
        {
            if ((target is FolderViewModel) || (target is LibraryElementViewModel))
            {
                if (source is SidebarItemViewModelBase)
                {
                    // PutInto is refused when the target already is the item's parent, since the
                    // move would change nothing.
                    return ((SidebarItemViewModelBase)source).Parent != (target as SidebarItemViewModelBase);
                }
            }
            return false;
        }
        else if ((payload.DropType == SidebarItemDroppingTypeEnum.InsertBefore) || (payload.DropType == SidebarItemDroppingTypeEnum.InsertAfter))
        {
            // Insert before or after is allowed beside any sidebar item, whatever its parent.
            if (target is SidebarItemViewModelBase)
            {
                return true;
            }
        }

        return false;
    }

    public override void Execute(object parameter)
    {
        SidebarDropContext payload = (SidebarDropContext)parameter;
        SidebarElementViewModelBase droppedSidebarElement = payload.Source;
        SidebarElementViewModelBase currentSelectedSidebarItemInDropping = payload.Target;
        SidebarItemDroppingTypeEnum orderOfDropping = payload.DropType;

        if (droppedSidebarElement is LabelViewModel)
        {
            // dropping The Label to The SideBar is different from draging 
            // a Query or a Folder
            if (!(currentSelectedSidebarItemInDropping is LabelViewModel))
            {
                return;
            }

            // Nothing is merged unless the user confirms; ShowDialog returns a nullable bool, so
            // null is handled like a cancel.
            var dialog = new CustomDialogWindow();
            dialog.SetPrimaryButtonText("Merging Labels");
            dialog.SetSecondaryButtonText("Confirm to merge the selected labels");
            dialog.SetMessageText(String.Format("the selected label {0} will be merged to the other selected one {1}", droppedSidebarElement.Name, currentSelectedSidebarItemInDropping.Name));

            if (dialog.ShowDialog() != true)
            {
                // did not confirm the merging
                return;
            }

            var mergingLabelPayload = new MergeLabelsParameters();

            mergingLabelPayload.TargetLabel = (LabelViewModel)currentSelectedSidebarItemInDropping;

            // Only the one dropped label becomes a source, even though the payload allows several.
            mergingLabelPayload.SourceLabels = new List<LabelViewModel> { (LabelViewModel)droppedSidebarElement };

            AppShell.MergeLabelsCommand.Execute(mergingLabelPayload);

            return;
        }

        // Any non-label source is handled as a sidebar item; the cast throws for anything else.
        var dragItem = ((SidebarItemViewModelBase)droppedSidebarElement).Model;

        // A null parent key means the top level; the sibling key is the anchor used for before and
        // after drops.
        string destParentKey,
               destSiblingKey;
        if(currentSelectedSidebarItemInDropping is LibraryElementViewModel)
        {
            // Only then the top level item will be moved to Library.
            destParentKey = destSiblingKey = null;
        }
        else if ((orderOfDropping == SidebarItemDroppingTypeEnum.PutInto) && (currentSelectedSidebarItemInDropping is FolderViewModel))
        {
            destParentKey = ((FolderViewModel)currentSelectedSidebarItemInDropping).Model.Key;
            // For PutInto the sibling key is never used as an anchor: CanExecute rejects PutInto
            // onto the current parent, so the different-parent branch always runs and simply
            // appends.
            destSiblingKey = destParentKey;
        }
        else if (currentSelectedSidebarItemInDropping is SidebarItemViewModelBase)
        {
            if (orderOfDropping == SidebarItemDroppingTypeEnum.InsertBefore || orderOfDropping == SidebarItemDroppingTypeEnum.InsertAfter)
            {
                destSiblingKey = ((SidebarItemViewModelBase)currentSelectedSidebarItemInDropping).Model.Key;
                // A drop beside an item puts the dragged item under that item's parent.
                destParentKey = ((SidebarItemViewModelBase)currentSelectedSidebarItemInDropping).Model.ParentKey;
            }
            else
            {
                return;
            }
        }
        else
        {
            return;
        }

        var srcParentKey = dragItem.ParentKey;

        // Every early return happens before the transaction opens, so cancelled or unsupported
        // drops write nothing.
        var updater = AppShell.UIStorageUpdater.BeginTransaction();

        // A parent change re-parents the item and renumbers both the old and the new sibling
        // lists.
        if (destParentKey != srcParentKey)
        {
            updater.SetProperty<SidebarItem>(dragItem.Key, StringTable.wd(-644054765), destParentKey);

            if (destParentKey != null)
            {
                // The receiving folder also gets a boolean property set to true; the top level has
                // no folder record to update.
                updater.SetProperty<SidebarItem>(destParentKey, StringTable.wd(-644027000), true);
            }

            // The source parent's order is rewritten without the dragged item, which storage still
            // lists under its old parent, so no gap is left there.
            WriteOrderAsIndexes(UpdatingOrderingAfterMovingItemFromSidebarElement(srcParentKey, dragItem.Key), updater);

            var destSortings = UpdatingOrderingAfterMovingItemFromSidebarElement(destParentKey, dragItem.Key);

            // PutInto always places the item last among the folder's children.
            if (orderOfDropping == SidebarItemDroppingTypeEnum.PutInto)
            {
                destSortings.Add(dragItem.Key);
            }
            else
            {
                InsertItemToList(destSortings, dragItem.Key, destSiblingKey, orderOfDropping);
            }

            WriteOrderAsIndexes(destSortings, updater);
        }
        else
        {
            // Same parent: e.g. siblings [A,B,C,D], drag D before B gives [A,B,C], B at 1, insert
            // → [A,D,B,C], written as 0..3.
            var srcSortings = UpdatingOrderingAfterMovingItemFromSidebarElement(srcParentKey, dragItem.Key);

            InsertItemToList(srcSortings, dragItem.Key, destSiblingKey, orderOfDropping);

            WriteOrderAsIndexes(srcSortings, updater);
        }

        updater.Commit();
    }

    /// <summary>
    /// Depth-first search of element's subtree for childOrNot; only the library and folders have
    /// children, and the recursion descends only into folders.
    /// </summary>
    private static bool CheckIfTheFolderWasDroppingToItsChild(SidebarElementViewModelBase element, SidebarElementViewModelBase childOrNot)
    {
        SidebarElementViewModelBase[] children;

        if (element is LibraryElementViewModel)
        {
            // Library is a special item 
            children = ((LibraryElementViewModel)element).Children.ToArray();
        }
        else if (element is FolderViewModel)
        {
            children = ((FolderViewModel)element).Children.Cast<SidebarElementViewModelBase>().ToArray();
        }
        else
        {
            return false;
        }

        // A match at any depth counts, so a folder cannot go into a grandchild either.
        foreach (var item in children)
        {
            if (item == childOrNot)
            {
                return true;
            }
            else if ((item is FolderViewModel) && CheckIfTheFolderWasDroppingToItsChild(item, childOrNot))
            {
                return true;
            }
        }
        return false;
    }
    
    private static int ConvertSidebarItemModelIndexProp(SidebarItem item)
    {
        return item.Index;
    }

    /// <summary>
    /// The item is placed relative to the anchor's position. For example, with [A,B,C] and anchor B
    /// at index 1, InsertAfter inserts at 2 and InsertBefore inserts at 1. Other drop types leave
    /// the list unchanged.
    /// </summary>
    private static void InsertItemToList(List<string> sortings, string InsertingItem, string anchorItem, SidebarItemDroppingTypeEnum orderOfDropping)
    {
        int anchorIndex = sortings.IndexOf(anchorItem);

        if (orderOfDropping == SidebarItemDroppingTypeEnum.InsertAfter)
        {
            sortings.Insert(anchorIndex + 1, InsertingItem);
        }
        else if (orderOfDropping == SidebarItemDroppingTypeEnum.InsertBefore)
        {
            sortings.Insert(anchorIndex, InsertingItem);
        }
    }

    /// <summary>
    /// Each key's list position becomes its stored index, so indexes come out contiguous from 0
    /// regardless of earlier gaps.
    /// </summary>
    private static void WriteOrderAsIndexes(List<string> sortings, EntityContext updater)
    {
        for (int index = 0; index < sortings.Count; index++)
        {
            string key = sortings[index];
            updater.SetProperty<SidebarItem>(key, StringTable.wd(-644033720), index);
        }
    }

    /// <summary>
    /// Renumbers a parent's children in their current stored order, closing gaps: indexes 0, 2, 5
    /// become 0, 1, 2. The caller owns the transaction and its commit.
    /// </summary>
    public void PersistChildOrder(string parentKey, EntityContext updater)
    {
        WriteOrderAsIndexes(GetSortsFromSidebarElement(parentKey), updater);
    }

    private List<string> GetSortsFromSidebarElement(string parentKey)
    {
        // A null parentKey selects the top-level items. Each call queries the repository afresh.
        return (from s in ServiceLocator.Resolve<LinkRepository>().GetAll<SidebarItem>()
                where s.ParentKey == parentKey
                orderby s.Index
                select s.Key).ToList<string>();
    }

    private List<string> UpdatingOrderingAfterMovingItemFromSidebarElement(string parentKey, string itemKey)
    {
        // Drops the given key so the list can be re-inserted or renumbered without it.
        return (from x in GetSortsFromSidebarElement(parentKey)
                where x != itemKey
                select x).ToList<string>();
    }

    /// <summary>
    /// Returns one past the highest stored index among the parent's children, or 0 when the parent
    /// has no children.
    /// </summary>
    public int GetNextIndex(string parentKey)
    {
        var sortings = GetSortsFromSidebarElement(parentKey);

        if (CollectionGuards.HasItems<string>(sortings))
        {
            // Each key is looked up again to read its index: stored indexes 0, 1 and 4 give 5, not
            // the count 3.
            return (from a in sortings select ServiceLocator.Resolve<LinkRepository>().Find<SidebarItem>(a)).Max<SidebarItem>(ConvertSidebarItemModelIndexProp) + 1;
        }

        return 0;
    }
}
