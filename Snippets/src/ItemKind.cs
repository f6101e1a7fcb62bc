/// <summary>
/// Kind of object in a sync queue item (SyncQueue.ObjectType_Int) and a server change set
/// ("obj_type"). The numbers are not given anywhere; plain numbering. Sidebar and SidebarItem are
/// one kind.
/// </summary>
public enum ItemKind
{
	Snippet = 0,
	SidebarItem = 1,
	Sidebar = SidebarItem,
	Label = 2,
	Highlight = 3,
	License = 4
}
