/*
 * Sidebar entry listing every snippet not in the trash, as a FilteredCollection over the
 * container's snippet models. Name is a fixed token and assignments to it are ignored. Index is
 * -2, one below the favorites entry's -1, and Dispose releases the filtered view.
 */
namespace Snippets.UI.ViewModels.Sidebar
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using Snippets.UI.ViewModels.Domain;

    #endregion

    public class AllSnippetsElementViewModel : SidebarElementViewModelBase, IDisposable
    {
        private readonly FilteredCollection<SnippetViewModel> _snippets;

        internal AllSnippetsElementViewModel(DomainViewModelsContainer rootContainer)
        {
            _snippets = new FilteredCollection<SnippetViewModel>(rootContainer.GetSnippetModels().Snippets, s => !s.IsInTrash);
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
            get { return "_ALL"; }
            set { }
        }

        public long Index
        {
            get
            {
                return -2;
            }
        }
    }
}
