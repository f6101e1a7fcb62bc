/*
 * Lists field edits, each written as a repeated Edit element with no wrapping element, starting as
 * an empty array.
 */
using System.Xml.Serialization;

namespace Snippets.Sync.SyncQueueSerialization
{
    [XmlRoot("FieldEdits")]
    public class FieldEditActionContainer
    {
        [XmlElement("Edit")]
        public FieldEditAction[] Edits;

        public FieldEditActionContainer()
        {
            Edits = new FieldEditAction[]{};
        }
        
    }
}
