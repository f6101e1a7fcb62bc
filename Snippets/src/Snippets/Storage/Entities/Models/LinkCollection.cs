using System.Collections;
using System.Collections.Generic;

namespace Snippets.Storage.Entities.Models
{
    /// <summary>
    /// A set of links; a link is held at most once.
    /// </summary>
    class LinkCollection : IEnumerable<Link>
    {
        private readonly HashSet<Link> _links;

        public LinkCollection(IEnumerable<Link> links)
        {
            _links = new HashSet<Link>(links);
        }

        /// <summary>
        /// False when the link is already held.
        /// </summary>
        public bool Add(Link link)
        {
            return _links.Add(link);
        }

        /// <summary>
        /// False when the link was not held.
        /// </summary>
        public bool Remove(Link link)
        {
            return _links.Remove(link);
        }

        public bool ContainsKeys(string key1, string key2)
        {
            return _links.Contains(new Link(key1, key2));
        }

        public IEnumerator<Link> GetEnumerator()
        {
            return _links.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
