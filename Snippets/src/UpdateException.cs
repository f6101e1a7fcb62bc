/*
 * AppUpdater rethrows it unchanged from a failed upgrade step and wraps any other exception in it,
 * keeping the message.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
internal sealed class UpdateException : Exception
{
	public UpdateException()
	{
	}

	public UpdateException(string message) : base(message)
	{
	}

	public UpdateException(string message, Exception inner) : base(message, inner)
	{
	}

	protected UpdateException(SerializationInfo info, StreamingContext context) : base(info, context)
	{
	}
}
