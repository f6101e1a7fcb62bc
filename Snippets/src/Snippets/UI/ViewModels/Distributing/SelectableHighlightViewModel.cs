/*
 * Wraps one highlight for the distributors window as a name, a key and a tick flag; the key is the
 * value stored in a distributor's highlight filter.
 */
using Snippets.UI.ViewModels.Domain;

namespace Snippets.UI.ViewModels.Distributing
{
    public sealed class SelectableHighlightViewModel : ViewModelBase
    {
        #region Constructors

        internal SelectableHighlightViewModel(HighlightViewModel model)
        {
            _model = model;
        }

        #endregion

        #region Public Methods

        public string GetHighlightKey()
        {
            return _model.Key;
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

        /// <summary>
        /// Raises the change notification on every set, even when the value does not change, so
        /// that refilling from a filter always refreshes the binding.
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

        private readonly HighlightViewModel _model;
        private bool _isSelected;

        #endregion
    }
}
