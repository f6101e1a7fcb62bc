namespace Snippets.Distributing
{
    /// <summary>
    /// How an add-in's filter list of group, highlight or label keys is applied: only snippets with
    /// one of the keys are exported (Include), or snippets with none of them (Exclude). Stored by name
    /// in the settings file.
    /// </summary>
    public enum DistributorFilterSelectionTypeEnum
    {
        Include,
        Exclude
    }
}
