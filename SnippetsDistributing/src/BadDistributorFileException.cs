/*
 * Defines a serializable exception type with no members of its own; each constructor passes its
 * message, inner exception or serialization data straight to Exception.
 */
using System;

namespace Snippets.Distributing
{
	[Serializable]
	public class BadDistributorFileException : Exception
	{
		public BadDistributorFileException()
		{
		}

		public BadDistributorFileException(string message)
			: base(message)
		{
		}

		public BadDistributorFileException(string message, Exception inner)
			: base(message, inner)
		{
		}

		/// <summary>
		/// Rebuilds the exception from serialized data; the Serializable attribute and this
		/// constructor are used together.
		/// </summary>
		protected BadDistributorFileException(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
