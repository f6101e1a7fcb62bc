/*
 * Holds a failure message, an optional inner exception and an optional HTTP status in one nullable
 * field, which two constructors fill and the public getter and setter read or replace.
 */
using System;
using System.Net;

using Snippets.Sync.HttpRequests;

[global::System.Serializable]
internal sealed class HttpClientException:ApiExceptionBase
{
	#region private
	/// <summary>
	/// Stays null when a constructor without a status is used, so callers must check HasValue
	/// before reading it.
	/// </summary>
	private HttpStatusCode? httpStatus;
	#endregion private

	#region constructor
	public HttpClientException(string message):base(message)
	{
	}
	public HttpClientException(string message, Exception inner):base(message, inner)
	{
	}
	public HttpClientException(string message, HttpStatusCode? restHttpStatusCode):base(message)
	{
		this.SetHttpStatus(restHttpStatusCode);
	}
	public HttpClientException(string message, Exception inner,  HttpStatusCode? restHttpStatusCode):base(message, inner)
	{
		this.SetHttpStatus(restHttpStatusCode);
	}
	#endregion constructor

	#region property
	public HttpStatusCode? GetHttpStatus()
	{
		return this.httpStatus;
	}
	/// <summary>
	/// A public setter lets the status be attached after construction.
	/// </summary>
	public void SetHttpStatus(HttpStatusCode? value)
	{
		this.httpStatus=value;
	}
	#endregion property
}
