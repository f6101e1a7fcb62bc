using System;

using Snippets.Sync.HttpRequests;

[global::System.Serializable]
internal class ApiException2:UserAuthenticationException
{
	#region constructor
	public ApiException2(string message):base(message)
	{
	}
	public ApiException2(string message, Exception inner):base(message, inner)
	{
	}
	#endregion constructor
}
