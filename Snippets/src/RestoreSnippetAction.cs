using System.Linq;
using Snippets.Storage.Entities.Models;
using Snippets.UI.ViewModels;

/// <summary>
/// Takes the selected snippets out of the trash.
/// </summary>
internal sealed class RestoreSnippetAction : MainWindowCommandBase
{
	public RestoreSnippetAction(MainWindowViewModel viewModel) : base(viewModel)
	{
	}

	/// <summary>
	/// True when at least one selected snippet is in the trash.
	/// </summary>
	public override bool CanExecute(object parameter)
	{
		var selected = AppShell.SelectedSnippets;
		return selected != null && selected.Any(s => s.IsInTrash);
	}

	/// <summary>
	/// Clears the removal date of every selected snippet in the trash, in one transaction, then
	/// moves the selection on to the next snippet.
	/// </summary>
	public override void Execute(object parameter)
	{
		EditSelectedSnippets(s => s.IsInTrash, (context, key) => context.SetProperty<Snippet>(key, "DateRemoved", null));
	}
}
