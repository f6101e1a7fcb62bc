/*
 * Plain label entity with a key and a display name, set through its properties.
 */
namespace Snippets.Storage.Entities.Models
{
    class Label : IEntity
    {
        public string Key { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public Label() { }
    }
}
