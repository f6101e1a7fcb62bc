using Snippets.UI.ViewModels;

/// <summary>
/// Shows the snippets in the grid, keeping the selection.
/// </summary>
internal sealed class SnippetsTableViewAction : MainWindowCommandBase
{
	public SnippetsTableViewAction(MainWindowViewModel owner) : base(owner)
	{
	}

	public override bool CanExecute(object parameter)
	{
		return true;
	}

	public override void Execute(object parameter)
	{
		// Nothing is done when the grid is already shown, so the selection is not reset.
		if (AppShell.SnippetsView == SnippetsViewEnum.Grid)
			return;
		// The selection is read before the view switches and applied again afterwards.
		AppShell.ViewFeedback.PrepareSnippetsTableShow();
		var snippets = AppShell.ViewFeedback.SelectedSnippets();

		AppShell.SnippetsView = SnippetsViewEnum.Grid;
		AppShell.ViewFeedback.SelectSnippets(snippets);
	}
}
