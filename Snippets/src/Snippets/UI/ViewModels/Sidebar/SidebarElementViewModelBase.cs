/*
 * Base for the sidebar entries. Its defaults say the entry has no snippets and no name, is
 * expanded, can be selected and cannot be edited, and subclasses override whatever differs.
 * IsSelected and InEditState keep their fields unchanged when the matching Can flag is false, yet
 * still raise the change notification.
 */
namespace Snippets.UI.ViewModels.Sidebar
{
    #region Using Directives

    using System.Collections.Generic;
    using Snippets.UI.ViewModels.Domain;

    #endregion

    public abstract class SidebarElementViewModelBase : ViewModelBase
    {
        private bool _isSelected;
        private bool _inEditState;

        public virtual IList<SnippetViewModel> Snippets
        {
            get { return null; }
        }

        public virtual string Name
        {
            get { return null; }
            set
            {
            }
        }

        public virtual bool IsExpanded
        {
            get { return true; }
            set
            {
            }
        }

        public virtual bool CanBeSelected
        {
            get { return true; }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // A refused value still raises the notification, so a two-way binding that set
                // true on a non-selectable group reads back false.
                if (CanBeSelected)
                {
                    _isSelected = value;
                }

                RaisePropertyChanged("IsSelected");
            }
        }

        public virtual bool CanBeEdited
        {
            get { return false; }
        }

        public bool InEditState
        {
            get { return _inEditState; }
            set
            {
                // Same pattern as IsSelected: when CanBeEdited is false the field stays false, and
                // the view is told to re-read it.
                if (CanBeEdited)
                {
                    _inEditState = value;
                }

                RaisePropertyChanged("InEditState");
            }
        }
    }
}
