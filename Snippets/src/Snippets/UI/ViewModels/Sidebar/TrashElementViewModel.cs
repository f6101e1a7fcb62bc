/*
 * Sidebar entry listing the snippets whose IsInTrash flag is set, as a filtered view over the root
 * container's snippets. Disposing the entry disposes that view.
 */
using System;
using System.Collections.Generic;
using Snippets.UI.ViewModels.Domain;

namespace Snippets.UI.ViewModels.Sidebar
{
    public class TrashElementViewModel : SidebarElementViewModelBase, IDisposable
    {
        private readonly FilteredCollection<SnippetViewModel> _snippets;

        internal TrashElementViewModel(DomainViewModelsContainer rootContainer)
        {
            _snippets = new FilteredCollection<SnippetViewModel>(rootContainer.GetRoot().Snippets, s => s.IsInTrash);
        }

        public void Dispose()
        {
            _snippets.Dispose();
        }

        public override IList<SnippetViewModel> Snippets
        {
            get { return _snippets; }
        }

        public override string Name
        { 
            get { return "Trash"; }
            // The name is fixed, so assignments are ignored.
            set { }
        }
    }
}
