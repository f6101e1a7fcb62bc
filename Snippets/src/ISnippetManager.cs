using System.Collections.ObjectModel;

/// <summary>
/// What the online gallery loader asks of the distributing feature: the mounted add-ins.
/// </summary>
internal interface ISnippetManager
{
	ReadOnlyObservableCollection<DistributorModel> Distributors { get; }
}
