/*
 * Mirrors one sidebar item, together with its whole subtree, as a tree of tickable nodes for the
 * distributors window. Each node exposes its item's key, index and type, and the key is what goes
 * into a distributor's group filter.
 */
using System.Linq;
using Snippets.Storage.Entities.Models;
using Snippets.UI.ViewModels.Domain;

namespace Snippets.UI.ViewModels.Distributing
{
    public sealed class SelectableSidebarItemViewModel : ViewModelBase
    {
        #region Constructors

        internal SelectableSidebarItemViewModel(SidebarItemViewModelBase model)
        {
            _model = model;
            // Wraps the children recursively once, at construction, into an array, so later
            // changes to the sidebar's Children are not reflected in this tree.
            _children = model.Children.Select(c => new SelectableSidebarItemViewModel(c)).ToArray();
        }

        #endregion

        #region Public Methods

        public string GetGroupKey()
        {
            return _model.Key;
        }

        public long GetIndex()
        {
            return _model.Index;
        }

        public SidebarItemTypeEnum GetModelType()
        {
            return _model.Model.Type;
        }

        #endregion

        #region Public Properties

        public string Name
        {
            get
            {
                return _model.Name;
            }
        }

        public SelectableSidebarItemViewModel[] Children
        {
            get
            {
                return _children;
            }
        }

        /// <summary>
        /// Setting this affects only this node; parent and child ticks are kept apart and are
        /// gathered recursively elsewhere.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;

                RaisePropertyChanged("IsSelected");
            }
        }

        #endregion

        #region Member Variables

        private readonly SidebarItemViewModelBase _model;
        private readonly SelectableSidebarItemViewModel[] _children;
        private bool _isSelected;

        #endregion
    }
}
