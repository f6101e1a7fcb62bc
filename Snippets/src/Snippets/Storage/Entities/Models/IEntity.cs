namespace Snippets.Storage.Entities.Models
{
    /// <summary>
    /// A stored entity: snippet, sidebar item, label, highlight or licence, identified by Key.
    /// </summary>
    interface IEntity
    {
        string Key { get; }
        string Name { get; }
    }
}
