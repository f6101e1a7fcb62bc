/*
 * Carries an HTTP status code, an ApiErrorEnum value and an error description alongside the usual
 * message and inner exception. The two longer constructors fill all three through the setters. The
 * message-only constructors leave them at their defaults. The get/set pairs let callers read or
 * replace them after construction.
 */
using System;
using System.Net;

using Snippets.Sync;
using Snippets.Sync.HttpRequests;

[global::System.Serializable]
internal sealed class ApiException:ApiExceptionBase
{
	#region private
	/// <summary>
	/// Holds 0, the enum default, when a message-only constructor builds the exception.
	/// </summary>
	private HttpStatusCode statusCode;
	private ApiErrorEnum apiError;
	/// <summary>
	/// Stays null unless a longer constructor or SetErrorMessage supplies it; no setter checks its
	/// argument.
	/// </summary>
	private string errorMessage;
	#endregion private
	
	#region constructor
	public ApiException(string message):base(message)
	{
	}
	public ApiException(string message, Exception inner):base(message, inner)
	{
	}
	public ApiException(string message, HttpStatusCode restHttpStatusCode, ApiErrorEnum restHttpStatusTextErrorEnum, string restHttpStatusTextErrorDescription):base(message)
	{
		this.SetStatusCode(restHttpStatusCode);
		this.SetApiError(restHttpStatusTextErrorEnum);
		this.SetErrorMessage(restHttpStatusTextErrorDescription);
	}
	public ApiException(string message, Exception inner, HttpStatusCode restHttpStatusCode, ApiErrorEnum restHttpStatusTextErrorEnum, string restHttpStatusTextErrorDescription):base(message, inner)
	{
		this.SetStatusCode(restHttpStatusCode);
		this.SetApiError(restHttpStatusTextErrorEnum);
		this.SetErrorMessage(restHttpStatusTextErrorDescription);
	}
	#endregion constructor

	#region property
	public HttpStatusCode GetStatusCode()
	{
		return this.statusCode;
	}
	public void SetStatusCode(HttpStatusCode value)
	{
		this.statusCode=value;
	}
	public ApiErrorEnum GetApiError()
	{
		return this.apiError;
	}
	public void SetApiError(ApiErrorEnum value)
	{
		this.apiError=value;
	}
	public string GetErrorMessage()
	{
		return this.errorMessage;
	}
	public void SetErrorMessage(string value)
	{
		this.errorMessage=value;
	}
	#endregion property
}
