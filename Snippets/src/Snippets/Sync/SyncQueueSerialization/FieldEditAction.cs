/*
 * Records one field change as a field name and its new value. NewValue is typed object, so
 * XmlSerializer writes its runtime type with it; the parameterless constructor that
 * deserialization needs starts with an empty name and null value.
 */
using System.Xml.Serialization;

namespace Snippets.Sync.SyncQueueSerialization
{
    public class FieldEditAction
    {
        string fieldName;
        object newValue;

        public string FieldName
        {
            get { return fieldName; }
            set { fieldName = value; }
        }

        public object NewValue
        {
            get { return newValue; }
            set { newValue = value; }
        }

        public FieldEditAction()
        {
            this.FieldName = string.Empty;
            this.NewValue = null;
        }

        public FieldEditAction(string fieldName, object newValue)
        {
            this.FieldName = fieldName;
            this.NewValue = newValue;
        }
    }
}
