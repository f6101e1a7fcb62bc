/*
 * Sidebar entry listing snippets that are starred and not in the trash, as a FilteredCollection
 * over the container's snippet models. Name is a fixed token and ignores assignment. Index is -1,
 * one above the all-snippets entry's -2, and Dispose releases the filtered view.
 */
namespace Snippets.UI.ViewModels.Sidebar
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using Snippets.UI.ViewModels.Domain;

    #endregion

    public class FavoritesElementViewModel : SidebarElementViewModelBase, IDisposable
    {
        private readonly FilteredCollection<SnippetViewModel> _snippets;

        internal FavoritesElementViewModel(DomainViewModelsContainer rootContainer)
        {
            _snippets = new FilteredCollection<SnippetViewModel>(rootContainer.GetSnippetModels().Snippets, s => !s.IsInTrash && s.IsStarred);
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
            get { return "_FAV"; }
            set { }
        }

        public long Index
        {
            get
            {
                return -1;
            }
        }
    }
}
