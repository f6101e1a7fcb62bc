/*
 * Sets the shell's DetailedView to OnlyCode and then focuses the code editor; the parameter is
 * ignored.
 */
using Snippets.UI.ViewModels;

internal sealed class OnlyCodeCommand : MainWindowCommandBase
{
	public OnlyCodeCommand( MainWindowViewModel viewModel ) : base( viewModel )
	{
	}

	public override bool CanExecute( object parameter )
	{
		return true;
	}

	public override void Execute( object parameter )
	{
		AppShell.DetailedView = DetailedViewEnum.OnlyCode;
		AppShell.ViewFeedback.FocusCodeEditor();
	}
}
