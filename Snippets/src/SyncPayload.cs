/*
 * Holds one sync payload as nine arrays. These are snippets, sidebar items, labels, highlights and
 * licenses to send, highlight and license records to delete, and two string arrays of deleted ids
 * and keys. The constructor sets every array to an empty one so none starts null. Each accessor
 * stores or returns the caller's array reference without copying or checking it.
 */
using Snippets.Sync.DataContracts;

internal sealed class SyncPayload
{
    private SnippetContract[] snippets;
    private SidebarItemContract[] sidebarItems;
    private LabelContract[] labels;
    private HighlightContract[] highlightItems;
    private LicenseContract[] licenseItems;
    /// <summary>
    /// Deletions of highlights and licenses are held as full contract records, while deletedIds and
    /// deletedKeys hold bare strings.
    /// </summary>
    private HighlightContract[] highlightDeletes;
    private LicenseContract[] licenseDeletes;
    private string[] deletedIds;
    private string[] deletedKeys;

    public SyncPayload()
    {
        // Snippets and Labels are properties while the rest use get/set method pairs; both forms
        // simply assign the field, so the mix of styles in this constructor has the same effect
        // for each.
        this.Snippets = new SnippetContract[0];
        SetSidebarItems(new SidebarItemContract[0]);
        Labels = new LabelContract[0];
        SetHighlightItems(new HighlightContract[0]);
        SetLicenseItems(new LicenseContract[0]);
        SetHighlightDeletes(new HighlightContract[0]);
        SetLicenseDeletes(new LicenseContract[0]);
        SetDeletedIds(new string[0]);
        SetDeletedKeys(new string[0]);
    }

    public SnippetContract[] Snippets
    {
        get { return snippets; }
        set { snippets = value; }
    }

    public SidebarItemContract[] GetSidebarItems()
    {
        return sidebarItems;
    }

    public void SetSidebarItems(SidebarItemContract[] items)
    {
        sidebarItems = items;
    }

    public LabelContract[] Labels
    {
        get { return labels; }
        set { labels = value; }
    }

    public HighlightContract[] GetHighlightItems()
    {
        return highlightItems;
    }

    public void SetHighlightItems(HighlightContract[] items)
    {
        highlightItems = items;
    }

    public LicenseContract[] GetLicenseItems()
    {
        return licenseItems;
    }

    public void SetLicenseItems(LicenseContract[] items)
    {
        licenseItems = items;
    }

    public HighlightContract[] GetHighlightDeletes()
    {
        return highlightDeletes;
    }

    public void SetHighlightDeletes(HighlightContract[] items)
    {
        highlightDeletes = items;
    }

    public LicenseContract[] GetLicenseDeletes()
    {
        return licenseDeletes;
    }

    public void SetLicenseDeletes(LicenseContract[] items)
    {
        licenseDeletes = items;
    }

    public string[] GetDeletedIds()
    {
        return deletedIds;
    }

    public void SetDeletedIds(string[] ids)
    {
        deletedIds = ids;
    }

    public string[] GetDeletedKeys()
    {
        return deletedKeys;
    }

    public void SetDeletedKeys(string[] keys)
    {
        deletedKeys = keys;
    }
}
