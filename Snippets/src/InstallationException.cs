/*
 * A sealed, serializable application exception that carries a message and, optionally, the
 * exception that caused it.
 */
using System;

[Serializable()]
internal sealed class InstallationException : System.ApplicationException
{
    public InstallationException(string message) : base(message)
    {
    }

    public InstallationException(String message, System.Exception innerException) : base(message, innerException)
    {
    }
}
