using System.Linq;
using Snippets.Storage.Entities.Models;
using Snippets.UI.ViewModels;

/// <summary>
/// Merges labels: every snippet of a source label is linked to the target label and the source
/// labels are deleted, all in one transaction.
/// </summary>
internal sealed class MergeLabelsAction : MainWindowCommandBase
{
    public MergeLabelsAction(MainWindowViewModel viewModel) : base(viewModel)
    {
    }

    public override bool CanExecute(object parameter)
    {
        var parameters = parameter as MergeLabelsParameters;
        return parameters != null && parameters.TargetLabel != null && parameters.SourceLabels != null && parameters.SourceLabels.Count > 0;
    }

    public override void Execute(object parameter)
    {
        Merge(AppShell.UIStorageUpdater, (MergeLabelsParameters)parameter);
    }

    internal static void Merge(StorageUpdater storageUpdater, MergeLabelsParameters parameters)
    {
        var targetKey = parameters.TargetLabel.Key;
        var links = ServiceLocator.Resolve<LinkRepository>().GetLinks<Snippet, Label>().ToArray();
        var linkedToTarget = links.Where(l => l.Key2 == targetKey).Select(l => l.Key1).ToList();

        var transaction = storageUpdater.BeginTransaction();
        foreach (var source in parameters.SourceLabels.Where(s => s.Key != targetKey))
        {
            foreach (var link in links.Where(l => l.Key2 == source.Key && !linkedToTarget.Contains(l.Key1)))
            {
                linkedToTarget.Add(link.Key1);
                transaction.LinkWith<Snippet, Label>(link.Key1, targetKey);
            }
            // Removing the label drops its own links.
            transaction.Remove<Label>(source.Key);
        }
        transaction.Commit();
    }
}
