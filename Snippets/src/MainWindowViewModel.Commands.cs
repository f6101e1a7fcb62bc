/*
 * Three main-window commands, each built on the view model. One focuses the search control, one
 * opens a modal share window for the selected snippet, and one opens the modal About window.
 */
using Snippets.UI.ViewModels;
using Snippets.UI.Views;

#region Inner

#region SearchCommand

internal sealed class SearchCommand : MainWindowCommandBase
{
	#region Constructors
	
	public SearchCommand(MainWindowViewModel viewModel) : base(viewModel)
	{
	}
	
	#endregion Constructors
	
	#region API
	
	#region ICommand Members
	
	public override bool CanExecute(object parameter)
	{
		return true;
	}

	public override void Execute(object parameter)
	{
		AppShell.ViewFeedback.ActivateSearchControl();
	}
	
	#endregion ICommand Members
	
	#endregion API
}

#endregion SearchCommand

#region ShareCommand

internal sealed class ShareCommand : MainWindowCommandBase
{
	#region Constructors

	public ShareCommand(MainWindowViewModel viewModel) : base(viewModel)
	{
	}

	#endregion Constructors

	#region API

	#region ICommand Members

	/// <summary>
	/// Sharing is enabled only when a snippet is selected and its source code is non-empty.
	/// </summary>
	public override bool CanExecute(object parameter)
	{
        var selectedSnippet = AppShell.SelectedSnippet;
        return selectedSnippet != null && !string.IsNullOrEmpty(selectedSnippet.SourceCode);
	}

	public override void Execute(object parameter)
	{
		// The selection is read again at run time, so the snippet shared is whatever is selected
		// when the command executes.
		var window = new SnippetShareWindow(AppShell.SelectedSnippet);
		window.ShowDialog();
	}

	#endregion ICommand Members

	#endregion API
}

#endregion ShareCommand

#region AboutCommand

internal sealed class AboutCommand : MainWindowCommandBase
{
	#region Constructors
	
	public AboutCommand(MainWindowViewModel viewModel) : base(viewModel)
	{
	}
	
	#endregion Constructors
	
	#region API
	
	#region ICommand Members
	
	public override bool CanExecute(object parameter)
	{
		return true;
	}

	public override void Execute(object parameter)
	{
		new AboutWindow().ShowDialog();
	}
	
	#endregion ICommand Members
	
	#endregion API
}

#endregion AboutCommand

#endregion Inner
