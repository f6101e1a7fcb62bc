/*
 * Carries one change set for sync as fifteen arrays. For each of snippets, sidebar items, labels,
 * highlights and licenses it holds three arrays: upserted ChangeSetContract items, deleted
 * ChangeSetContract items, and deleted string ids. The constructor gives every array an empty
 * value, so a fresh payload reads as no changes without null checks. Each getter returns the
 * stored array and each setter stores the reference it is given, with no copy, merge or
 * validation, so whoever fills the payload decides its contents.
 */
using Snippets.Sync.DataContracts;

internal sealed class ChangeSetPayload
{
    /// <summary>
    /// The upsert arrays and the delete arrays share the ChangeSetContract type, so only the field
    /// an item sits in tells whether it is an upsert or a delete and which kind of record it
    /// belongs to.
    /// </summary>
    private ChangeSetContract[] snippetUpserts;
    private ChangeSetContract[] sidebarUpserts;
    private ChangeSetContract[] labelUpserts;
    private ChangeSetContract[] highlightUpserts;
    private ChangeSetContract[] licenseUpserts;
    private ChangeSetContract[] snippetDeletes;
    private ChangeSetContract[] sidebarDeletes;
    private ChangeSetContract[] labelDeletes;
    private ChangeSetContract[] highlightDeletes;
    private ChangeSetContract[] licenseDeletes;
    /// <summary>
    /// Deletions can also be given as bare string ids, kept apart from the contract-based delete
    /// arrays; nothing here ties the two together or removes duplicates between them.
    /// </summary>
    private string[] deletedSnippetIds;
    private string[] deletedSidebarIds;
    private string[] deletedLabelIds;
    private string[] deletedHighlightIds;
    private string[] deletedLicenseIds;

    public ChangeSetPayload()
    {
        // Every field is set through its setter, so any getter called on a fresh payload returns a
        // zero-length array rather than null.
        SetSnippetUpserts(new ChangeSetContract[0]);
        SetSidebarUpserts(new ChangeSetContract[0]);
        SetLabelUpserts(new ChangeSetContract[0]);
        SetHighlightUpserts(new ChangeSetContract[0]);
        SetLicenseUpserts(new ChangeSetContract[0]);
        SetSnippetDeletes(new ChangeSetContract[0]);
        SetSidebarDeletes(new ChangeSetContract[0]);
        SetLabelDeletes(new ChangeSetContract[0]);
        SetHighlightDeletes(new ChangeSetContract[0]);
        SetLicenseDeletes(new ChangeSetContract[0]);
        SetDeletedSnippetIds(new string[0]);
        SetDeletedSidebarIds(new string[0]);
        SetDeletedLabelIds(new string[0]);
        SetDeletedHighlightIds(new string[0]);
        SetDeletedLicenseIds(new string[0]);
    }

    public ChangeSetContract[] GetSnippetUpserts()
    {
        return snippetUpserts;
    }

    /// <summary>
    /// Replaces the whole array rather than appending. Passing null makes GetSnippetUpserts return
    /// null, and later changes the caller makes to the passed array show through the getter,
    /// because the same array object is kept.
    /// </summary>
    public void SetSnippetUpserts(ChangeSetContract[] items)
    {
        snippetUpserts = items;
    }

    public ChangeSetContract[] GetSidebarUpserts()
    {
        return sidebarUpserts;
    }

    public void SetSidebarUpserts(ChangeSetContract[] items)
    {
        sidebarUpserts = items;
    }

    public ChangeSetContract[] GetLabelUpserts()
    {
        return labelUpserts;
    }

    public void SetLabelUpserts(ChangeSetContract[] items)
    {
        labelUpserts = items;
    }

    public ChangeSetContract[] GetHighlightUpserts()
    {
        return highlightUpserts;
    }

    public void SetHighlightUpserts(ChangeSetContract[] items)
    {
        highlightUpserts = items;
    }

    public ChangeSetContract[] GetLicenseUpserts()
    {
        return licenseUpserts;
    }

    public void SetLicenseUpserts(ChangeSetContract[] items)
    {
        licenseUpserts = items;
    }

    public ChangeSetContract[] GetSnippetDeletes()
    {
        return snippetDeletes;
    }

    public void SetSnippetDeletes(ChangeSetContract[] items)
    {
        snippetDeletes = items;
    }

    public ChangeSetContract[] GetSidebarDeletes()
    {
        return sidebarDeletes;
    }

    public void SetSidebarDeletes(ChangeSetContract[] items)
    {
        sidebarDeletes = items;
    }

    public ChangeSetContract[] GetLabelDeletes()
    {
        return labelDeletes;
    }

    public void SetLabelDeletes(ChangeSetContract[] items)
    {
        labelDeletes = items;
    }

    public ChangeSetContract[] GetHighlightDeletes()
    {
        return highlightDeletes;
    }

    public void SetHighlightDeletes(ChangeSetContract[] items)
    {
        highlightDeletes = items;
    }

    public ChangeSetContract[] GetLicenseDeletes()
    {
        return licenseDeletes;
    }

    public void SetLicenseDeletes(ChangeSetContract[] items)
    {
        licenseDeletes = items;
    }

    public string[] GetDeletedSnippetIds()
    {
        return deletedSnippetIds;
    }

    public void SetDeletedSnippetIds(string[] ids)
    {
        deletedSnippetIds = ids;
    }

    public string[] GetDeletedSidebarIds()
    {
        return deletedSidebarIds;
    }

    public void SetDeletedSidebarIds(string[] ids)
    {
        deletedSidebarIds = ids;
    }

    public string[] GetDeletedLabelIds()
    {
        return deletedLabelIds;
    }

    public void SetDeletedLabelIds(string[] ids)
    {
        deletedLabelIds = ids;
    }

    public string[] GetDeletedHighlightIds()
    {
        return deletedHighlightIds;
    }

    public void SetDeletedHighlightIds(string[] ids)
    {
        deletedHighlightIds = ids;
    }

    public string[] GetDeletedLicenseIds()
    {
        return deletedLicenseIds;
    }

    public void SetDeletedLicenseIds(string[] ids)
    {
        deletedLicenseIds = ids;
    }
}
