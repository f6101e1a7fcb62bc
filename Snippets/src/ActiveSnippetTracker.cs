using System;
using System.Collections.Generic;

/// <summary>
/// Remembers which add-ins were switched on and have not yet reported back; handlers hear of every
/// add-in that starts or ends activating.
/// </summary>
internal sealed class ActiveSnippetTracker
{
	private readonly HashSet<DistributorModel> _activating = new HashSet<DistributorModel>();
	private readonly object _sync = new object();
	private event Action<DistributorModel> ActivationChanged;

	public void BeginActivation(DistributorModel distributor)
	{
		bool added;
		lock (_sync)
			added = _activating.Add(distributor);
		if (added)
			OnActivationChanged(distributor);
	}

	public void EndActivation(DistributorModel distributor)
	{
		bool removed;
		lock (_sync)
			removed = _activating.Remove(distributor);
		if (removed)
			OnActivationChanged(distributor);
	}

	public bool IsActivating(DistributorModel distributor)
	{
		lock (_sync)
			return _activating.Contains(distributor);
	}

	public void AddActivationHandler(Action<DistributorModel> handler)
	{
		ActivationChanged += handler;
	}

	public void RemoveActivationHandler(Action<DistributorModel> handler)
	{
		ActivationChanged -= handler;
	}

	private void OnActivationChanged(DistributorModel distributor)
	{
		var handler = ActivationChanged;
		if (handler != null)
			handler(distributor);
	}
}
