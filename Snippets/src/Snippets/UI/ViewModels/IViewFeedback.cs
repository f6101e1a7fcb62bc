using System.Collections.Generic;
using Snippets.UI.ViewModels.Domain;

namespace Snippets.UI.ViewModels
{
	/// <summary>
	/// What the main view model asks of the main window: the window owns the selection, the focus
	/// and the grid column layout, and the view model reaches them only through this interface.
	/// </summary>
	public interface IViewFeedback
	{
		IList<SnippetViewModel> SelectedSnippets();

		void UnSelectSnippet(SnippetViewModel snippetToUnSelect);

		void SelectSnippet(SnippetViewModel snippetToSelect);

		void SelectSnippets(IList<SnippetViewModel> snippetsToSelect);

		void SelectFirstSnippet();

		void ScrollToSelectedSnippet();

		void FocusSnippetTitle();

		void MoveSelectionToNextSnippet();

		void FocusCodeEditor();

		void PrepareSnippetsListShow();

		void PrepareSnippetsTableShow();

		void ActivateSearchControl();

		void LoadSnippetsGridColumnSettings();

		void SaveSnippetsGridColumnSettings();

		void FocusSelectedSnippet();
	}
}
