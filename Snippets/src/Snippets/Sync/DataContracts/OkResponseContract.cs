/*
 * Wraps a list of T under items; the list stays null when items is absent.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Snippets.Sync.DataContracts
{
    [DataContract]
    public class OkResponseContract<T>
    {
        [DataMember(Name = "items")]
        public List<T> Items = null;
    }
}
