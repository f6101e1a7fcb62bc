/*
 * Applies a sidebar target to the given snippets: trash moves them to the trash, groups and labels
 * link them, a highlight sets their highlight key, and favorites stars them.
 */
using Snippets.Storage.Entities.Models;
using Snippets.UI.ViewModels;
using Snippets.UI.ViewModels.Domain;
using Snippets.UI.ViewModels.Sidebar;

internal sealed class RemoveFromSidebarCommand : MainWindowCommandBase
{
	public RemoveFromSidebarCommand(MainWindowViewModel pViewModel)
		: base(pViewModel)
	{
	}
	public override bool CanExecute(object parameter)
	{
		var commandParameter = (SidebarCommandParameter)parameter;
		// Library, Highlights and Labels elements never accept the action.
		var isSidebarNormal = !(commandParameter.GetSelectedElement() is LibraryElementViewModel ||
		                        commandParameter.GetSelectedElement() is HighlightsElementViewModel ||
		                        commandParameter.GetSelectedElement() is LabelsElementViewModel);

		if (!isSidebarNormal)
		{
			return false;
		}

		// While the trash is the open node, All Snippets is allowed as a restore and Trash is
		// refused; elsewhere it is the reverse. Other targets fall through to the check below.
		if (AppShell.Sidebar.SelectedNode is TrashElementViewModel)
		{
			if (commandParameter.GetSelectedElement() is AllSnippetsElementViewModel)
			{
				return true;
			}
			if (commandParameter.GetSelectedElement() is TrashElementViewModel)
			{
				return false;
			}
		}
		else
		{
			if (commandParameter.GetSelectedElement() is AllSnippetsElementViewModel)
			{
				return false;
			}
			if (commandParameter.GetSelectedElement() is TrashElementViewModel)
			{
				return true;
			}
		}

		// Only groups, favorites, single highlights and single labels remain valid targets;
		// anything else is refused.
		return commandParameter.GetSelectedElement() is GroupViewModel ||
		       commandParameter.GetSelectedElement() is FavoritesElementViewModel ||
		       commandParameter.GetSelectedElement() is HighlightViewModel ||
		       commandParameter.GetSelectedElement() is LabelViewModel;
	}
	public override void Execute(object parameter)
	{
		var commandParameter = (SidebarCommandParameter)parameter;
		// Removing or restoring runs before the loop, so a snippet in the trash sent to a group is
		// first restored and then linked to it.
		if (commandParameter.GetSelectedElement() is TrashElementViewModel)
		{
			AppShell.RemoveSnippetCommand.Execute(null);
		}
		else if (AppShell.Sidebar.SelectedNode is TrashElementViewModel)
		{
			AppShell.RestoreSnippetCommand.Execute(null);
		}

		// All snippet changes go into one transaction committed at the end.
		var transaction = AppShell.UIStorageUpdater.BeginTransaction();
		foreach (var snippet in commandParameter.Snippets)
		{
			if (commandParameter.GetSelectedElement() is GroupViewModel)
			{
				transaction.LinkWith<Snippet, SidebarItem>(snippet.Key, ((GroupViewModel)commandParameter.GetSelectedElement()).Key);
			}
			else if (commandParameter.GetSelectedElement() is LabelViewModel)
			{
				transaction.LinkWith<Snippet, Label>(snippet.Key, ((LabelViewModel)commandParameter.GetSelectedElement()).Key);
			}
			else if (commandParameter.GetSelectedElement() is HighlightViewModel)
			{
				transaction.SetProperty<Snippet>(snippet.Key, "HighlightKey", ((HighlightViewModel)commandParameter.GetSelectedElement()).Key);
			}
			else if (commandParameter.GetSelectedElement() is FavoritesElementViewModel)
			{
				transaction.SetProperty<Snippet>(snippet.Key, "IsStarred", true);
			}
		}
		transaction.Commit();
	}
}
