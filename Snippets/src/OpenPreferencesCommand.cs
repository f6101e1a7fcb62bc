/*
 * Two main-window commands, both always executable: one opens preferences as a modal dialog, the
 * other switches the snippets view to list mode.
 */
using Snippets.UI.ViewModels;
using Snippets.UI.Views;

internal sealed class OpenPreferencesCommand : MainWindowCommandBase
{
	public OpenPreferencesCommand(MainWindowViewModel owner) : base(owner)
	{
	}

	public override bool CanExecute(object parameter)
	{
		return true;
	}

	public override void Execute(object parameter)
	{
		var vm = new PreferencesWindowViewModel(AppShell.UIStorageUpdater, AppShell.ViewModelsContainer);
		var view = new PreferencesWindow() {DataContext = vm};
		view.ShowDialog();
		// ShowDialog blocks until the window closes, so the view model is detached only after the
		// user is done with it.
		vm.Unsubscribe();
	}
}

internal sealed class ShowSnippetsListCommand : MainWindowCommandBase
{
	public ShowSnippetsListCommand(MainWindowViewModel owner) : base(owner)
	{
	}

	public override bool CanExecute(object parameter)
	{
		return true;
	}

	public override void Execute(object parameter)
	{
		if (AppShell.SnippetsView == SnippetsViewEnum.List)
			return;
		AppShell.ViewFeedback.PrepareSnippetsListShow();
		// The selection is read before the view mode changes and reapplied after it, so switching
		// to the list keeps the same snippets selected.
		var snippets = AppShell.ViewFeedback.SelectedSnippets();

		AppShell.SnippetsView = SnippetsViewEnum.List;
		AppShell.ViewFeedback.SelectSnippets(snippets);
	}
}
