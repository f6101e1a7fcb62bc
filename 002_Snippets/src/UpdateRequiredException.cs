using System;
using System.Runtime.Serialization;

/// <summary>
/// Signals that the stored data is newer than the running program, so the program has to be updated
/// before it can open the data.
/// </summary>
[Serializable]
public sealed class UpdateRequiredException : Exception
{
	private string _name;
	private string _detail;

	public UpdateRequiredException()
	{
	}

	/// <summary>
	/// Name holds the data version text and detail holds the program version text, matching the
	/// order the updater passes them in.
	/// </summary>
	public UpdateRequiredException(string name, string detail)
	{
		SetName(name);
		SetDetail(detail);
	}

	public UpdateRequiredException(string message) : base(message)
	{
	}

	public UpdateRequiredException(string message, Exception inner) : base(message, inner)
	{
	}

	protected UpdateRequiredException(SerializationInfo info, StreamingContext context) : base(info, context)
	{
	}

	public string GetName()
	{
		return _name;
	}

	private void SetName(string name)
	{
		_name = name;
	}

	public string GetDetail()
	{
		return _detail;
	}

	private void SetDetail(string detail)
	{
		_detail = detail;
	}
}
