/*
 * XML wrapper whose Data holds one object of varying type; the XmlInclude list names the runtime
 * types XmlSerializer may meet, which it marks with xsi:type so they read back, and any other type
 * makes serialization fail.
 */
using System.Xml.Serialization;
using DataContracts = Snippets.Sync.DataContracts;

namespace Snippets.Sync.SyncQueueSerialization
{
    [XmlRoot]
    [XmlInclude(typeof(FieldEditActionContainer))]
    [XmlInclude(typeof(DataContracts.LabelContract))]
    [XmlInclude(typeof(DataContracts.HighlightContract))]
    [XmlInclude(typeof(DataContracts.SidebarItemContract))]
    [XmlInclude(typeof(DataContracts.SnippetContract))]
    [XmlInclude(typeof(DataContracts.LicenseContract))]
    public class ChangesContainer
    {
        object data;

        public object Data
        {
            get { return data; }
            set { data = value; }
        }

        public ChangesContainer()
        {
        }
    }
}
