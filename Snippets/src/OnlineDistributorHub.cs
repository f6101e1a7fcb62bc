using System.Collections.ObjectModel;
using Snippets.Distributing.Updates;

/// <summary>
/// The online gallery as the distributing feature holds it: what can be installed and what updates a
/// mounted add-in. Both lists are bound by the UI.
/// </summary>
internal abstract class OnlineDistributorHub
{
	protected readonly ObservableCollection<OnlineDistributor> _available = new ObservableCollection<OnlineDistributor>();
	protected readonly ObservableCollection<OnlineDistributor> _updated = new ObservableCollection<OnlineDistributor>();

	protected OnlineDistributorHub()
	{
		AvailableDistributors = new ReadOnlyObservableCollection<OnlineDistributor>(_available);
		UpdatedDistributors = new ReadOnlyObservableCollection<OnlineDistributor>(_updated);
	}

	/// <summary>
	/// Gallery entries of add-ins not mounted here.
	/// </summary>
	public ReadOnlyObservableCollection<OnlineDistributor> AvailableDistributors { get; private set; }

	/// <summary>
	/// Gallery entries newer than the mounted add-in of the same id.
	/// </summary>
	public ReadOnlyObservableCollection<OnlineDistributor> UpdatedDistributors { get; private set; }

	public abstract void Start();

	public abstract void Stop();

	/// <summary>
	/// Asks the gallery again now.
	/// </summary>
	public abstract void Refresh();
}
