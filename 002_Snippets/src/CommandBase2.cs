using Snippets.UI.ViewModels;

/// <summary>
/// Base of the main window's commands: a command that acts on the main view model, reached
/// through <see cref="AppShell"/>.
/// </summary>
internal abstract class CommandBase2 : CommandBase
{
	private readonly MainWindowViewModel _appShell;

	protected CommandBase2(MainWindowViewModel viewModel)
	{
		_appShell = viewModel;
	}

	/// <summary>
	/// The main view model the command acts on.
	/// </summary>
	protected MainWindowViewModel AppShell
	{
		get { return _appShell; }
	}
}
