/*
 * Plain license entity holding a key, a name and the license text, with no behaviour of its own.
 */
namespace Snippets.Storage.Entities.Models
{
    class License : IEntity
    {
        public string Key { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public License() { }
    }
}
