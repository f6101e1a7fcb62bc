/*
 * Data contract types for a demo dataset. The root holds label names, sidebar items and snippets,
 * and every member is serialized under an explicit lower-case or camel-case name instead of its
 * property name.
 */
using System.Runtime.Serialization;
using Snippets.Properties;

namespace Snippets.Database.Demo
{
    [DataContract]
    public class DemoDatabase
    {
        /// <summary>
        /// Root node that will be serialized
        /// </summary>
        public DemoDatabase() { }
       
        /// <summary>
        /// The DataMember names set the serialized keys; for example, Labels is read and written as
        /// "labels".
        /// </summary>
        [DataMember(Name = "labels")]
        public string[] Labels { get; set; }
        
        [DataMember(Name = "sidebaritems")]
        public SidebarItem[] SidebarItems { get; set; }
        
        [DataMember(Name = "snippets")]
        public Snippet[] Snippets { get; set; }
    }

    /// <summary>
    /// A sidebar entry. Its parent is given as a string; Index and ItemType are plain integers.
    /// </summary>
    [DataContract]
    public class SidebarItem
    {
        /// <summary>
        /// This class will also be serialized
        /// </summary>
        public SidebarItem() { }
        [DataMember(Name = "name")]
        public string Name { get; set; }
        [DataMember(Name = "parent")]
        public string Parent { get; set; }
        [DataMember(Name = "index")]
        public int Index { get; set; }
        [DataMember(Name = "itemType")]
        public int ItemType { get; set; }

    }

    /// <summary>
    /// A demo snippet with its code and metadata. Its highlight, labels and groups are given as
    /// plain strings.
    /// </summary>
    [DataContract]
    public class Snippet
    {
        /// <summary>
        /// This class will also be serialized
        /// </summary>
        public Snippet() { }
        
        [DataMember(Name = "name")]
        public string Name { get; set; }
        [DataMember(Name = "code")]
        public string Code { get; set; }
        [DataMember(Name = "relatedUrl")]
        public string RelatedUrl { get; set; }
        [DataMember(Name = "comment")]
        public string Comment { get; set; }
        [DataMember(Name = "expanderTrigger")]
        public string ExpanderTrigger { get; set; }
        [DataMember(Name = "highlight")]
        public string Highlight { get; set; }
        /// <summary>
        /// Labels and groups are string arrays; either can be null when the member is absent from
        /// the data.
        /// </summary>
        [DataMember(Name = "labels")]
        public string[] Labels { get; set; }
        [DataMember(Name = "groups")]
        public string[] Groups { get; set; }
    }
}
