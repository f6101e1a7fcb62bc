using Snippets.Storage.Entities.Models;
using Snippets.UI.ViewModels;

/// <summary>
/// Links the selected snippet to the label named by the typed text; a label of that name is
/// created when none exists.
/// </summary>
internal sealed class AddLabelAction : MainWindowCommandBase
{
    public AddLabelAction(MainWindowViewModel viewModel) : base(viewModel)
    {
    }

    public override bool CanExecute(object parameter)
    {
        var name = parameter as string;
        return !string.IsNullOrWhiteSpace(name) && AppShell.SelectedSnippet != null;
    }

    public override void Execute(object parameter)
    {
        var name = ((string)parameter).Trim();
        var snippetKey = AppShell.SelectedSnippet.Key;
        var storage = ServiceLocator.Resolve<LinkRepository>();

        var label = storage.GetDefaultByName<Label>(name);
        // A snippet already carrying the label gets nothing written.
        if (label != null && storage.LinkExists<Snippet, Label>(snippetKey, label.Key))
            return;

        var transaction = AppShell.UIStorageUpdater.BeginTransaction();
        if (label == null)
        {
            label = EntityFactory.CreateLabel();
            label.Name = name;
            transaction.Insert(label);
        }
        transaction.LinkWith<Snippet, Label>(snippetKey, label.Key);
        transaction.Commit();
    }
}
