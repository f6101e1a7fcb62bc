/*
 * Builds the WPF right-click menu for a sidebar element by choosing a layout from the element's
 * runtime type and binding each entry's Command to a command on that view model. BuildContextMenu
 * tests the types in a fixed order and calls the matching private Create overload. Library
 * elements get create-group and create-folder entries, and other sidebar items add rename and
 * delete to those. Highlights get a single hide entry, and labels get rename and delete. Entry
 * icons come from paths looked up in StringTable and turned into images by CreateIcon.
 */
using System;
using System.Windows.Controls;
using Snippets.UI.ViewModels.Domain;
using Snippets.UI.ViewModels.Sidebar;
using System.Windows.Media.Imaging;

internal sealed class ContextMenuBuilder {
    /// <summary>
    /// The first matching test wins, so an element that is of more than one of these types gets the
    /// earlier menu; an element of none of them gets null, meaning no menu.
    /// </summary>
    public static ContextMenu BuildContextMenu(SidebarElementViewModelBase context) {
        if (context is LibraryElementViewModel) {
            return Create((LibraryElementViewModel)context);
        } else if (context is SidebarItemViewModelBase) {
            return Create((SidebarItemViewModelBase)context);
        } else if (context is HighlightViewModel) {
            return Create((HighlightViewModel)context);
        } else if (context is LabelViewModel) {
            return Create((LabelViewModel)context);
        } else {
            return null;
        }
    }

    private static ContextMenu Create(LibraryElementViewModel context) {
        ContextMenu menu = new ContextMenu();
        
        MenuItem item = new MenuItem();
        item.Header = Texts.CreateNewGroupItemHeader;
        item.Command = context.CreateGroupCommand;
        item.Icon = CreateIcon(StringTable.Get(-644033392));
        menu.Items.Add(item);

        item = new MenuItem();
        item.Header = Texts.CreateNewFolderItemHeader;
        item.Command = context.CreateFolderCommand;
        item.Icon = CreateIcon(StringTable.Get(-644033442));
        menu.Items.Add(item);

        return menu;
    }

    private static ContextMenu Create(SidebarItemViewModelBase context) {
        ContextMenu menu = new ContextMenu();

        MenuItem item = new MenuItem();
        item.Header = Texts.CreateNewGroupItemHeader;
        // Only a FolderViewModel supplies the create commands; for any other sidebar item the
        // entry is still added but has no command bound.
        item.Command = context is FolderViewModel ? ((FolderViewModel)context).CreateGroupCommand : null;
        item.Icon = CreateIcon(StringTable.Get(-644033392));
        menu.Items.Add(item);

        item = new MenuItem();
        item.Header = Texts.CreateNewFolderItemHeader;
        item.Command = context is FolderViewModel ? ((FolderViewModel)context).CreateFolderCommand : null;
        item.Icon = CreateIcon(StringTable.Get(-644033442));
        menu.Items.Add(item);

        item = new MenuItem();
        item.Header = Texts.RenameItemHeader;
        item.Command = context.RenameCommand;
        menu.Items.Add(item);

        // The separator sets Delete apart from the create and rename entries above it.
        menu.Items.Add(new Separator());

        item = new MenuItem();
        item.Header = Texts.DeleteItemHeader;
        item.Command = context.DeleteCommand;
        item.Icon = CreateIcon(StringTable.Get(-644072201));
        menu.Items.Add(item);

        return menu;
    }

    private static ContextMenu Create(HighlightViewModel context)
    {
        ContextMenu menu = new ContextMenu();

        MenuItem item = new MenuItem();
        item.Header = Texts.IxmetroHighlighterHideButtonDeleted;
        item.Command = context.HideCommand;
        menu.Items.Add(item);

        return menu;
    }

    /// <summary>
    /// Label menus have rename and delete but no create entries and no separator.
    /// </summary>
    private static ContextMenu Create(LabelViewModel context) {
        ContextMenu menu = new ContextMenu();

        MenuItem item = new MenuItem();
        item.Header = Texts.RenameItemHeader;
        item.Command = context.RenameCommand;
        menu.Items.Add(item);

        item = new MenuItem();
        item.Header = Texts.DeleteItemHeader;
        item.Command = context.DeleteCommand;
        item.Icon = CreateIcon(StringTable.Get(-644072201));
        menu.Items.Add(item);

        return menu;
    }

    /// <summary>
    /// Icons are fixed at 16 by 16; a path that is not an absolute URI gives no icon (null), so the
    /// entry is shown without one.
    /// </summary>
    private static Image CreateIcon(string path) {
        Uri uri;
        if (!Uri.TryCreate(path, UriKind.Absolute, out uri))
            return null;

        // A new Image and BitmapImage are built on each call, so menu entries never share one icon
        // element.
        return new Image() {
            Source = new BitmapImage(uri),
            Width = 16,
            Height = 16,
        };
    }
}
