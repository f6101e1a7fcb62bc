using System;
using Snippets.Distributing.Updates;

/// <summary>
/// Provides the distributors that are available online.
/// </summary>
internal sealed class OnlineDistributorProvider : IOnlineDistributorSource
{
	#region Release Methods

	/// <summary>
	/// Tries to get the online distributors.
	/// </summary>
	public OnlineDistributor[] GetOnlineDistributors()
	{
		try
		{
			return SyncApiClient.GetOnlineDistributors();
		}
		catch (Exception ex)
		{
			Logger.Log("TryGetTipOnlineDistributors failed", ex);
			return new OnlineDistributor[0];
		}
	}

	#endregion
}
