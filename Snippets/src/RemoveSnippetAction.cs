using System;
using System.Linq;
using Snippets.Storage.Entities.Models;
using Snippets.UI.ViewModels;

/// <summary>
/// Moves the selected snippets to the trash.
/// </summary>
internal sealed class RemoveSnippetAction : MainWindowCommandBase
{
	public RemoveSnippetAction(MainWindowViewModel viewModel) : base(viewModel)
	{
	}

	/// <summary>
	/// True when at least one selected snippet is not in the trash.
	/// </summary>
	public override bool CanExecute(object parameter)
	{
		var selected = AppShell.SelectedSnippets;
		return selected != null && selected.Any(s => !s.IsInTrash);
	}

	/// <summary>
	/// Stamps the removal date on every selected snippet outside the trash, in one transaction,
	/// then moves the selection on to the next snippet.
	/// </summary>
	public override void Execute(object parameter)
	{
		EditSelectedSnippets(s => !s.IsInTrash, (context, key) => context.SetProperty<Snippet>(key, "DateRemoved", DateTime.Now));
	}
}
