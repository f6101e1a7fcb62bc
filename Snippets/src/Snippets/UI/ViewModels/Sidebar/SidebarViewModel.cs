/*
 * Builds the sidebar's element view models from one shared root container and storage updater,
 * exposes the top-level ones as a read-only tree, and tracks which node is selected. The
 * all-snippets and favorites elements are created first because the library element is constructed
 * with them. They are not put in the tree themselves, yet this class still owns them and disposes
 * them along with the other four.
 */
using System;
using System.Collections.ObjectModel;
using Snippets.UI.ViewModels.Domain;

namespace Snippets.UI.ViewModels.Sidebar
{
    public class SidebarViewModel : ViewModelBase, IDisposable
    {
        private readonly LibraryElementViewModel _libraryElement;
        private readonly AllSnippetsElementViewModel _allSnippetsElement;
        private readonly FavoritesElementViewModel _favoritesElement;
        private readonly HighlightsElementViewModel _highlightsElement;
        private readonly LabelsElementViewModel _labelsElement;
        private readonly TrashElementViewModel _trashElement;
        private readonly ObservableCollection<SidebarElementViewModelBase> _tree;
        private SidebarElementViewModelBase _selectedNode;

        internal SidebarViewModel(StorageUpdater storageUpdater, DomainViewModelsContainer rootContainer)
        {
            _allSnippetsElement = new AllSnippetsElementViewModel(rootContainer);
            _favoritesElement = new FavoritesElementViewModel(rootContainer);
            // Needs the two elements built on the lines above, so this order must be kept.
            _libraryElement = new LibraryElementViewModel(storageUpdater, rootContainer, _allSnippetsElement, _favoritesElement);
            _highlightsElement = new HighlightsElementViewModel(storageUpdater, rootContainer);
            _labelsElement = new LabelsElementViewModel(storageUpdater, rootContainer);
            _trashElement = new TrashElementViewModel(rootContainer);

            // The all-snippets element starts out marked as selected, while SelectedNode itself is
            // left null here.
            _allSnippetsElement.IsSelected = true;

            // Only four top-level entries go in the tree, in display order: library, highlights,
            // labels, trash.
            _tree = new ObservableCollection<SidebarElementViewModelBase>
                    {
                        _libraryElement,
                        _highlightsElement,
                        _labelsElement,
                        _trashElement,
                    };

            // Wraps the private list so bindings can observe the tree but callers cannot add or
            // remove entries.
            Tree = new ReadOnlyObservableCollection<SidebarElementViewModelBase>(_tree);
        }

        public void Dispose()
        {
            _libraryElement.Dispose();
            _allSnippetsElement.Dispose();
            _favoritesElement.Dispose();
            _highlightsElement.Dispose();
            _labelsElement.Dispose();
            _trashElement.Dispose();
        }

        public ReadOnlyObservableCollection<SidebarElementViewModelBase> Tree { get; private set; }

        public AllSnippetsElementViewModel AllSnippetsElement
        {
            get { return _allSnippetsElement; }
        }

        public SidebarElementViewModelBase SelectedNode
        {
            get
            {
                return _selectedNode;
            }
            set
            {
                // Raises the change notification only when a different node is assigned, so
                // reassigning the current node is silent.
                if (_selectedNode != value)
                {
                    _selectedNode = value;
                    RaisePropertyChanged("SelectedNode");
                }
            }
        }
    }
}
