using System.Collections.Generic;

namespace Snippets.Sync.HttpRequests
{
    /// <summary>
    /// A successful reply, {"items":[...]}; a null or missing list reads as empty.
    /// </summary>
    internal sealed class ResultList<T> : ApiResponse
    {
        public ResultList(List<T> items)
        {
            Items = items ?? new List<T>();
        }

        public List<T> Items { get; private set; }
    }
}
