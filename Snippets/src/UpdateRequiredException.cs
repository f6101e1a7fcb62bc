/*
 * Thrown by AppUpdater before any upgrade runs, when the stored data version is higher than the
 * program version. Only the two-string constructor fills the version texts; every other
 * constructor leaves them null.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public sealed class UpdateRequiredException : Exception
{
	private string _dataVersion;
	private string _programVersion;

	public UpdateRequiredException()
	{
	}

	/// <summary>
	/// The data version text and the program version text, in the
	/// order the updater passes them in.
	/// </summary>
	public UpdateRequiredException(string dataVersion, string programVersion)
	{
		SetDataVersion(dataVersion);
		SetProgramVersion(programVersion);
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

	/// <summary>
	/// Null unless the two-string constructor was used.
	/// </summary>
	public string GetDataVersion()
	{
		return _dataVersion;
	}

	private void SetDataVersion(string dataVersion)
	{
		_dataVersion = dataVersion;
	}

	public string GetProgramVersion()
	{
		return _programVersion;
	}

	private void SetProgramVersion(string programVersion)
	{
		_programVersion = programVersion;
	}
}
