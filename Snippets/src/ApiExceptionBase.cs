using System;

using Snippets.Sync.HttpRequests;

/// <summary>
/// Serializable so the exception can be serialized along with its message.
/// </summary>
[global::System.Serializable]
internal class ApiExceptionBase:UserAuthenticationException
{
	#region constructor
	public ApiExceptionBase(string message):base(message)
	{
	}
	/// <summary>
	/// Keeps the inner exception so the underlying failure stays attached.
	/// </summary>
	public ApiExceptionBase(string message, Exception inner):base(message, inner)
	{
	}
	#endregion constructor
}
