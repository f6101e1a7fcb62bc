using System;
using System.Runtime.Serialization;

namespace Snippets.Distributing
{
	/// <summary>
	/// A call into an add-in failed. Thrown by the add-in itself or by <see cref="Host"/> for any other
	/// failure of the add-in; crosses the AppDomain boundary, so IsCritical travels with it.
	/// A critical failure switches the add-in off.
	/// </summary>
	[Serializable]
	public class DistributorInvocationException : Exception
	{
		private const string IS_CRITICAL_NAME = "IsCritical";

		public DistributorInvocationException(string message, bool isCritical)
			: base(message)
		{
			IsCritical = isCritical;
		}

		protected DistributorInvocationException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			IsCritical = info.GetBoolean(IS_CRITICAL_NAME);
		}

		public bool IsCritical { get; private set; }

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue(IS_CRITICAL_NAME, IsCritical);
		}
	}
}
