/*
 * Creates a snippet, stores it and then selects it in the main window. A string parameter becomes
 * the snippet's source code. With a null parameter, the sidebar selection supplies the group,
 * highlight, label or starred flag.
 */
using System.Linq;
using Snippets.Storage.Entities.Models;
using Snippets.UI.ViewModels;
using Snippets.UI.ViewModels.Domain;
using Snippets.UI.ViewModels.Sidebar;

internal sealed class OpenHighlightCommand : MainWindowCommandBase
{
	public OpenHighlightCommand( MainWindowViewModel viewModel ) : base( viewModel )
	{
	}

	public override bool CanExecute( object parameter )
	{
		return true;
	}

	public override void Execute( object parameter )
	{
		string sourceCode = string.Empty;
		if ( parameter is string )
			sourceCode = (string)parameter;

		var highlights = ServiceLocator.Resolve< LinkRepository >().GetAll< Highlight >().ToArray();
		// Falls back to the first highlight when none is marked default. First throws if there are
		// no highlights at all.
		var highlight = highlights.FirstOrDefault( h => h.IsDefault );
		if ( highlight == null )
			highlight = highlights.First();

		Label label = null;
		SidebarItem sidebarItem = null;
		bool isStarred = false;

		// Any non-null parameter, whether a string or not, skips the sidebar lookup and focuses
		// the All Snippets element.
		if ( parameter == null )
		{
			var selectedNode = AppShell.Sidebar.SelectedNode;

			if ( selectedNode is GroupViewModel )
				sidebarItem = ( (GroupViewModel)selectedNode ).Model;
			else if ( selectedNode is HighlightViewModel )
				highlight = ( (HighlightViewModel)selectedNode ).Model;
			else if ( selectedNode is LabelViewModel )
				label = ( (LabelViewModel)selectedNode ).Model;
			else if ( selectedNode is FavoritesElementViewModel )
				isStarred = true;
			else
				AppShell.FocusAllSnippetsElement();
		}
		else
			AppShell.FocusAllSnippetsElement();

		var snippet = EntityFactory.CreateSnippet( highlight.Key );
		snippet.IsStarred = isStarred;
		snippet.SourceCode = sourceCode;


		// The insert and any links are placed on one updater and applied together by Commit.
		var updater = AppShell.UIStorageUpdater.BeginTransaction();
		updater.Insert( snippet );
		if ( sidebarItem != null )
			updater.LinkWith< Snippet, SidebarItem >( snippet.Key, sidebarItem.Key );
		if ( label != null )
			updater.LinkWith< Snippet, Label >( snippet.Key, label.Key );

		updater.Commit();


		// Looks up the new snippet's view model by key; FirstOrDefault gives null if the container
		// does not hold it yet.
		AppShell.SelectedSnippet = AppShell.ViewModelsContainer.Get().Snippets.FirstOrDefault( sm => sm.Model.Key == snippet.Key );

		AppShell.ViewFeedback.ScrollToSelectedSnippet();
		AppShell.ViewFeedback.FocusSnippetTitle();
	}
}
