using System.Collections.Specialized;
using System.Linq;
using Snippets.Distributing.Updates;

/// <summary>
/// Checks the online gallery while the distributing feature is enabled, and sorts its list against
/// the mounted add-ins: the ones not mounted are available, the ones newer than the mounted add-in
/// of the same id are updates. The lists are sorted again when the mounted add-ins change.
/// </summary>
internal sealed class OnlineDistributorLoader : OnlineDistributorHub
{
	private readonly ISnippetManager _manager;
	private readonly UpdateChecker _checker;
	private readonly object _sync = new object();
	private OnlineDistributor[] _gallery = new OnlineDistributor[0];

	public OnlineDistributorLoader(ISnippetManager manager)
	{
		_manager = manager;
		_checker = new UpdateChecker(new OnlineDistributorProvider());
	}

	/// <summary>
	/// Checks now and then on the checker's timer.
	/// </summary>
	public override void Start()
	{
		_checker.AddUpdatedHandler(OnUpdated);
		((INotifyCollectionChanged) _manager.Distributors).CollectionChanged += OnDistributorsChanged;
		_checker.Start();
	}

	public override void Stop()
	{
		_checker.Stop();
		((INotifyCollectionChanged) _manager.Distributors).CollectionChanged -= OnDistributorsChanged;
		_checker.RemoveUpdatedHandler(OnUpdated);
	}

	public override void Refresh()
	{
		_checker.CheckInBackground();
	}

	/// <summary>
	/// An empty reply comes as null.
	/// </summary>
	private void OnUpdated(OnlineDistributor[] gallery)
	{
		lock (_sync)
		{
			_gallery = gallery ?? new OnlineDistributor[0];
			Sort();
		}
	}

	private void OnDistributorsChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		lock (_sync)
			Sort();
	}

	private void Sort()
	{
		var installed = _manager.Distributors.ToArray();
		_available.Clear();
		_updated.Clear();
		foreach (var online in _gallery)
		{
			var mounted = installed.FirstOrDefault(d => d.DistributorId == online.DistributorId);
			if (mounted == null)
				_available.Add(online);
			else if (mounted.Version < online.Version)
				_updated.Add(online);
		}
	}
}
