using System;

namespace Snippets.Database
{
    /// <summary>
    /// The user database could not be opened.
    /// </summary>
    [Serializable]
    public sealed class ADOException : Exception
    {
        public ADOException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
