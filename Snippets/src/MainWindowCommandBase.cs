using System;
using System.Linq;
using Snippets.UI.ViewModels;
using Snippets.UI.ViewModels.Domain;

/// <summary>
/// Base of the main window's commands: a command that acts on the main view model, reached
/// through <see cref="AppShell"/>.
/// </summary>
internal abstract class MainWindowCommandBase : CommandBase
{
	private readonly MainWindowViewModel _appShell;

	protected MainWindowCommandBase(MainWindowViewModel viewModel)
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

	/// <summary>
	/// Edits the selected snippets that <paramref name="which"/> picks, by key, in one
	/// transaction, then refreshes the list and moves the selection on to the next snippet.
	/// </summary>
	protected void EditSelectedSnippets(Func<SnippetViewModel, bool> which, Action<EntityContext, string> edit)
	{
		var selected = AppShell.SelectedSnippets;
		if (selected == null)
			return;
		var snippets = selected.Where(which).ToArray();
		if (snippets.Length == 0)
			return;

		var context = AppShell.UIStorageUpdater.BeginTransaction();
		foreach (var snippet in snippets)
			edit(context, snippet.Key);
		context.Commit();

		AppShell.RefreshActiveSnippetsView();
		AppShell.ViewFeedback.MoveSelectionToNextSnippet();
	}
}
