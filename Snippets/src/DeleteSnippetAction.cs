using System.Linq;
using Snippets.Storage.Entities.Models;
using Snippets.UI.ViewModels;

/// <summary>
/// Deletes the selected snippets for good. Only snippets already in the trash are deleted.
/// </summary>
internal sealed class DeleteSnippetAction : MainWindowCommandBase
{
	public DeleteSnippetAction(MainWindowViewModel viewModel) : base(viewModel)
	{
	}

	/// <summary>
	/// True when at least one snippet is selected and every selected snippet is in the trash.
	/// </summary>
	public override bool CanExecute(object parameter)
	{
		var selected = AppShell.SelectedSnippets;
		return selected != null && selected.Count > 0 && selected.All(s => s.IsInTrash);
	}

	/// <summary>
	/// Deletes every selected snippet in the trash, in one transaction, then moves the selection
	/// on to the next snippet.
	/// </summary>
	public override void Execute(object parameter)
	{
		EditSelectedSnippets(s => s.IsInTrash, (context, key) => context.Remove<Snippet>(key));
	}
}
