using Snippets.UI.ViewModels;

internal sealed class ViewParametersViewAction : MainWindowCommandBase
{
	public ViewParametersViewAction(MainWindowViewModel viewModel) : base(viewModel)
	{
	}

	public override bool CanExecute(object parameter)
	{
		return true;
	}

	/// <summary>
	/// Switches to the read-only parameters view and moves focus to the code editor.
	/// </summary>
	public override void Execute(object parameter)
	{
		AppShell.DetailedView = DetailedViewEnum.ViewParameters;
		AppShell.ViewFeedback.FocusCodeEditor();
	}
}
