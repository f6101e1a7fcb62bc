using Snippets.UI.ViewModels;

/// <summary>
/// Ends the program (the application's exit handling stops the services and saves the views).
/// </summary>
internal sealed class ApplicationExitAction : MainWindowCommandBase
{
	public ApplicationExitAction(MainWindowViewModel viewModel) : base(viewModel)
	{
	}

	public override bool CanExecute(object parameter)
	{
		return true;
	}

	public override void Execute(object parameter)
	{
		ServiceLocator.CurrentApp().Shutdown();
	}
}
