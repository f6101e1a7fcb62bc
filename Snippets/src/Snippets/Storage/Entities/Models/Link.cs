namespace Snippets.Storage.Entities.Models
{
    /// <summary>
    /// A link between a snippet (Key1) and a sidebar item or label (Key2). Two links with the same
    /// keys are equal, so a link built anew finds the stored one.
    /// </summary>
    class Link
    {
        public string Key1 { get; }
        public string Key2 { get; }

        public Link(string key1, string key2)
        {
            Key1 = key1;
            Key2 = key2;
        }

        public override bool Equals(object obj)
        {
            var other = obj as Link;
            return other != null && other.Key1 == Key1 && other.Key2 == Key2;
        }

        public override int GetHashCode()
        {
            return ((Key1 == null ? 0 : Key1.GetHashCode()) * 397) ^ (Key2 == null ? 0 : Key2.GetHashCode());
        }
    }
}
