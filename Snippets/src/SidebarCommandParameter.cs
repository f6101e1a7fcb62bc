/*
 * Carries a sidebar command's inputs: the snippets acted on and the target sidebar element, which
 * RemoveFromSidebarCommand reads. Both stay null until set.
 */
using System.Collections.Generic;
using Snippets.UI.ViewModels.Domain;
using Snippets.UI.ViewModels.Sidebar;

internal sealed class SidebarCommandParameter
{
	private List<SnippetViewModel> _Snippets;
	private SidebarElementViewModelBase _SelectedElement;

	public SidebarCommandParameter()
	{
	}

	public List<SnippetViewModel> Snippets
	{
		get
		{
			return _Snippets;
		}
		set
		{
			_Snippets = value;
		}
	}

	public SidebarElementViewModelBase GetSelectedElement()
	{
		return _SelectedElement;
	}

	public void SetSelectedElement(SidebarElementViewModelBase pElement)
	{
		_SelectedElement = pElement;
	}
}
