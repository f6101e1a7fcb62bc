/*
 * Opens a modal labels window bound to a new view model over the shared container. The main view
 * model is handed to the window before ShowDialog blocks.
 */
using Snippets.UI.ViewModels;
using Snippets.UI.Views;

internal sealed class LabelsCommand : MainWindowCommandBase
{
	public LabelsCommand( MainWindowViewModel viewModel ) : base( viewModel )
	{
	}

	public override bool CanExecute( object parameter )
	{
		return true;
	}

	public override void Execute( object parameter )
	{
		var vm = new LabelsWindowViewModel( AppShell.ViewModelsContainer );
		var w = new LabelsWindow() { DataContext = vm };
		w.SetMainViewModel( AppShell );
		w.ShowDialog();
	}
}
