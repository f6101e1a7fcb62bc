/*
 * Exception with a message and an optional inner exception; it adds no state of its own to its
 * base.
 */
using System;

using Snippets.Sync.HttpRequests;

[global::System.Serializable]
internal sealed class ServiceException:ApiExceptionBase
{
	#region constructor
	public ServiceException(string message):base(message)
	{
	}
	public ServiceException(string message, Exception inner):base(message, inner)
	{
	}
	#endregion constructor
}
