using System.Collections.Generic;

namespace Snippets.Sync.DataContracts
{
    /// <summary>
    /// The "changes" of a change set: wire name -> new value, as the JSON object holds them (read
    /// with the simple dictionary format): a text comes back as a string, a list of keys as an
    /// object[].
    /// </summary>
    public class ChangeItems : Dictionary<string, object>
    {
        public IEnumerable<KeyValuePair<string, object>> ToTable()
        {
            return this;
        }

        /// <summary>
        /// The same as ToTable.
        /// </summary>
        public IEnumerable<KeyValuePair<string, object>> bpg()
        {
            return ToTable();
        }
    }
}
