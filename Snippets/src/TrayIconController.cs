/*
 * Runs the notification-area icon. Its visibility follows a settings field, a left click brings up
 * the main window, and other clicks open a context menu built fresh from storage each time. The
 * menu lists starred snippets, recently used snippets, a sidebar-based section and fixed New and
 * Exit entries. Hovering records the current foreground window, and choosing a snippet refocuses
 * that window before pasting the snippet's source. Start must run first, since it resolves the
 * repository and creates the icon the other members use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Snippets.Base;
using Snippets.Storage.Entities;
using Snippets.Storage.Entities.Models;
using Snippets.TaskbarAndTray;
using Application = System.Windows.Application;
using ContextMenu = System.Windows.Controls.ContextMenu;
using MenuItem = System.Windows.Controls.MenuItem;
using Separator = System.Windows.Controls.Separator;
using SendKeys = System.Windows.Forms.SendKeys;

internal sealed class TrayIconController : INotificationCenter
{
    private System.Windows.Forms.NotifyIcon _MyTrayIcon;
    /// <summary>
    /// Last foreground window with a non-empty title seen while hovering the icon. It stays zero
    /// until then, which makes the click handler fall back to Alt+Tab.
    /// </summary>
    private IntPtr _MyLastHWND;
    private LinkRepository _MyStorage;

    public void Start()
    {
        _MyStorage = ServiceLocator.Resolve<LinkRepository>();

        // Created before UpdateVisibility, which sets Visible on this icon.
        CreateMyTrayIcon();

        _MyLastHWND = IntPtr.Zero;

        UpdateVisibility(ServiceLocator.Resolve<SettingsStore>().UiTaskbarTrayVisibility);
        ServiceLocator.Resolve<SettingsStore>().FieldUpdated += OnTaskbarTrayVisibilityChanged;
    }

    public void Stop()
    {
        ServiceLocator.Resolve<SettingsStore>().FieldUpdated -= OnTaskbarTrayVisibilityChanged;
        _MyTrayIcon.Visible = false;
    }

    private void OnTaskbarTrayVisibilityChanged(SettingKey option)
    {
        // The store raises this event for every field, so changes to other keys are ignored here.
        if (option != SettingKey.UI_TaskbarTrayVisibility) return;

        UpdateVisibility(ServiceLocator.Resolve<SettingsStore>().UiTaskbarTrayVisibility);
    }

    private void UpdateVisibility(TaskbarTrayVisibilityEnum visibility)
    {
        // Visible only in the two tray modes; any other value hides the icon.
        _MyTrayIcon.Visible =
            visibility == TaskbarTrayVisibilityEnum.TrayOnly ||
            visibility == TaskbarTrayVisibilityEnum.TrayAndTaskbar;
    }

    private void CreateMyTrayIcon()
    {
        _MyTrayIcon = new System.Windows.Forms.NotifyIcon();
        _MyTrayIcon.MouseClick += MyTrayIcon_MouseClick;
        // Double clicks reuse the click handler, so they behave like single clicks.
        _MyTrayIcon.MouseDoubleClick += MyTrayIcon_MouseClick;
        _MyTrayIcon.MouseMove += MyTrayIcon_MouseMove;

        System.Windows.Resources.StreamResourceInfo icoStream = Application.GetResourceStream(new Uri(StringConsts.MY_TRAY_ICON));

        // A missing resource leaves the icon without an image rather than failing.
        _MyTrayIcon.Icon = icoStream == null ? null : new System.Drawing.Icon(icoStream.Stream);
    }

    private void MyTrayIcon_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        try
        {
            IntPtr hwnd = NativeWindowHelper.GetForegroundWindow();
            string title = NativeWindowHelper.GetWindowTitle(hwnd);
            // Windows with an empty title are skipped, so the remembered target keeps pointing at
            // the last titled window.
            if (!String.IsNullOrEmpty(title))
            {
                _MyLastHWND = hwnd;
            }
        }
        catch (Exception ex)
        {
            // A failure here only loses one update of the remembered window; it is logged and
            // hovering goes on.
            Logger.Error(StringConsts.TRAY_ICON_MOUSE_HOVER_ERROR + ex);
        }
    }

    private void MyTrayIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        // Any button other than left, including middle, opens the menu.
        if (e.Button == System.Windows.Forms.MouseButtons.Left)
        {
            WindowActivator.ShowMainWindow();
        }
        else
        {
            ShowTrayIconContextMenu();
        }
    }

    private static Image CreateImageForMenu(string uri)
    {
        return new Image
        {
            Source = new BitmapImage(new Uri(uri)),
            Width = 16,
            Height = 16
        };
    }

    private void ShowTrayIconContextMenu()
    {
        ContextMenu menu = new ContextMenu();

        // Built again on every open, so starred, recent and sidebar entries reflect storage at the
        // moment of the click.
        menu.Items.Add(BuildMyStarredMenu());
        menu.Items.Add(BuildRecentlyUsedMenu());
        menu.Items.Add(new Separator());

        List<MenuItem> sidebarMenuItems = BuildMySidebar();
        // The sidebar block and its separator appear only when at least one item was built.
        if (sidebarMenuItems.Count > 0)
        {
            sidebarMenuItems.ForEach(item => menu.Items.Add(item));
            menu.Items.Add(new Separator());
        }

        menu.Items.Add(BuildNewSnippetMenu());
        menu.Items.Add(BuildExitMenu());

        // With StaysOpen false, clicking elsewhere closes the menu.
        menu.StaysOpen = false;

        menu.IsOpen = true;
    }

    private static void NewSnippetClicked(object s, RoutedEventArgs e)
    {
        WindowActivator.ShowMainWindow();
    }

    private MenuItem BuildMyStarredMenu()
    {
        MenuItem root = new MenuItem();
        root.Header = StringConsts.MY_TRAY_STARRED_ITEM;
        root.Icon = CreateImageForMenu(StringConsts.MY_TRAY_STARRED_ICON);

        foreach (Snippet snippet in _MyStorage.GetAll<Snippet>().Where(s => s.IsStarred))
        {
            root.Items.Add(CreateMenu(snippet));
        }
        // An empty submenu is shown greyed out rather than hidden.
        if (root.Items.Count == 0) root.IsEnabled = false;

        return root;
    }

    private MenuItem BuildRecentlyUsedMenu()
    {
        MenuItem root = new MenuItem();
        root.Header = StringConsts.MY_TRAY_RECENT_ITEMS;
        root.Icon = CreateImageForMenu(StringConsts.MY_TRAY_RECENT_ICON);

        int maxCount = ServiceLocator.Resolve<SettingsStore>().UiAssistantMaxRecentItems;

        // Only snippets used at least once appear, newest first, capped by the setting. With a cap
        // of 5 and 8 used snippets, the 5 latest appear.
        foreach (Snippet item in
            _MyStorage.GetAll<Snippet>()
                      .Where(s => s.DateLastUsed != null)
                      .OrderByDescending(s => s.DateLastUsed)
                      .Take(maxCount))
        {
            root.Items.Add(CreateMenu(item));
        }
        if (root.Items.Count == 0) root.IsEnabled = false;

        return root;
    }

    private List<MenuItem> BuildMySidebar()
    {
        string currKey = ServiceLocator.Resolve<SettingsStore>().UiAssistantRootItemKey;
        // An empty key is treated like no key, which means the sidebar root.
        if (currKey == string.Empty) currKey = null;

        SidebarItem groupModel = null;
        if (currKey != null)
        {
            groupModel = _MyStorage.Find<SidebarItem>(currKey);
        }

        // If the key names a Group, its linked snippets become top-level entries. Otherwise the
        // key's children are built as nested menus, starting from the root when the key is null.
        return groupModel != null && groupModel.Type == SidebarItemTypeEnum.Group
            ? BuildLinkItems(currKey).Select(l => CreateMenu(l)).ToList()
            : BuildChildItems(currKey);
    }

    private MenuItem CreateMenu(Snippet model)
    {
        MenuItem result = new MenuItem();
        // Tag carries the snippet to OnTrayIconMenuItemClick, which reads its source from it.
        result.Header = string.IsNullOrEmpty(model.Name) ? StringConsts.NAMELESS_SNIPPET : model.Name;
        result.Tag = model;
        result.Click += OnTrayIconMenuItemClick;

        return result;
    }

    private MenuItem CreateMenu(SidebarItem groupModel)
    {
        MenuItem result = new MenuItem();
        result.Header = groupModel.Name;
        result.Icon = CreateImageForMenu(StringConsts.MY_SIDEBAR_GROUP_MENU_ICON);

        foreach (Snippet model in BuildLinkItems(groupModel.Key))
        {
            result.Items.Add(CreateMenu(model));
        }

        return result;
    }

    private static MenuItem CreateMenu(SidebarItem groupModel, IEnumerable<MenuItem> childrens)
    {
        MenuItem result = new MenuItem();
        result.Header = groupModel.Name;
        result.Icon = CreateImageForMenu(StringConsts.MY_SIDEBAR_GROUP_MENU_ICON);

        foreach (MenuItem children in childrens)
        {
            result.Items.Add(children);
        }

        return result;
    }

    private List<MenuItem> BuildChildItems(string groupId)
    {
        List<MenuItem> result = new List<MenuItem>();
        IEnumerable<SidebarItem> childModels = _MyStorage.GetAll<SidebarItem>().Where(si => si.ParentKey == groupId);
        // Children keep their Index order. Group items become a submenu of linked snippets, Menu
        // items recurse into their own children, and any other type is skipped.
        foreach (SidebarItem childModel in childModels.OrderBy(ci => ci.Index))
        {
            MenuItem menu;
            switch (childModel.Type)
            {
                case SidebarItemTypeEnum.Group:
                    menu = CreateMenu(childModel);
                    break;

                case SidebarItemTypeEnum.Menu:
                    // Recursion depth follows the stored nesting of Menu items.
                    menu = CreateMenu(childModel, BuildChildItems(childModel.Key));
                    break;

                default:
                    continue;
            }

            result.Add(menu);
        }

        return result;
    }

    private IEnumerable<Snippet> BuildLinkItems(string groupId)
    {
        return _MyStorage
            .GetLinks<Snippet, SidebarItem>()
            .Where(link => link.Key2 == groupId)
            .Select(GetTargetSnippetFromLink);
    }

    private MenuItem BuildNewSnippetMenu()
    {
        MenuItem result = new MenuItem();
        result.Header = StringConsts.MY_TRAY_NEW_SNIPPET_ITEM;
        result.Icon = CreateImageForMenu(StringConsts.MY_TRAY_NEW_SNIPPET_ICON);
        // One click does both things: Click shows the main window, and the bound command, given an
        // empty string, starts a new snippet.
        result.Click += NewSnippetClicked;
        result.Command = ServiceLocator.CurrentApp().GetMainViewModel().NewSnippetCommand;
        result.CommandParameter = string.Empty;

        return result;
    }

    private MenuItem BuildExitMenu()
    {
        return new MenuItem
        {
            Header = StringConsts.MENU_ITEM_EXIT,
            Command = ServiceLocator.CurrentApp().GetMainViewModel().ApplicationExitCommand
        };
    }

    /// <summary>
    /// The remembered window is focused first so the paste lands there; with none recorded, Alt+Tab
    /// switches to the previous window. Usage is counted after a paste that did not fail.
    /// </summary>
    private void OnTrayIconMenuItemClick(object sender, RoutedEventArgs e)
    {
        MenuItem control = (MenuItem)sender;
        Snippet model = (Snippet)control.Tag;

        if (_MyLastHWND != IntPtr.Zero)
        {
            NativeWindowHelper.FocusOnWindow(_MyLastHWND);
        }
        else //fallback:
        {
            SendKeys.SendWait("%{TAB}");
        }
        if (TextPaster.PasteTemplate(model.SourceCode))
            ServiceLocator.Resolve<SnippetUsageTracker>().RegisterUse(model.Key);
    }

    private Snippet GetTargetSnippetFromLink(Link link)
    {
        return _MyStorage.Find<Snippet>(link.Key1);
    }
}
