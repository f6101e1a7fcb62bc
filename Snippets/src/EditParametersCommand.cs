/*
 * Sets the shell's DetailedView to EditParameters and then focuses the code editor; the parameter
 * is ignored.
 */
using Snippets.UI.ViewModels;

internal sealed class EditParametersCommand : MainWindowCommandBase
{
	public EditParametersCommand( MainWindowViewModel viewModel ) : base( viewModel )
	{
	}

	public override bool CanExecute( object parameter )
	{
		return true;
	}

	public override void Execute( object parameter )
	{
		AppShell.DetailedView = DetailedViewEnum.EditParameters;
		AppShell.ViewFeedback.FocusCodeEditor();
	}
}
