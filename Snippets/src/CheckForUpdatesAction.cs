using Snippets.UI.ViewModels;
using Snippets.UI.Views;

/// <summary>
/// Checks for a new version of the program on the user's request.
/// </summary>
internal sealed class CheckForUpdatesAction : MainWindowCommandBase
{
	public CheckForUpdatesAction(MainWindowViewModel viewModel) : base(viewModel)
	{
	}

	public override bool CanExecute(object parameter)
	{
		return true;
	}

	/// <summary>
	/// Opens the update check window modally; it does the check and offers the download.
	/// </summary>
	public override void Execute(object parameter)
	{
		var window = new ManualUpdatesCheckWindow();
		window.Owner = ServiceLocator.CurrentApp().MainWindow;
		window.ShowDialog();
	}
}
