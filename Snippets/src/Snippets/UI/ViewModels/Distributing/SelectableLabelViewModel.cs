/*
 * Wraps a LabelViewModel as a checklist row, exposing its Name and Key and holding a local
 * IsSelected flag that raises PropertyChanged on every set.
 */
using Snippets.UI.ViewModels.Domain;

namespace Snippets.UI.ViewModels.Distributing
{
    /// <summary>
    /// Checklist wrapper for a label. Its tick is window state, reloaded from the selected add-in's
    /// filter.
    /// </summary>
    public sealed class SelectableLabelViewModel : ViewModelBase
    {
        #region Constructors

        internal SelectableLabelViewModel(LabelViewModel model)
        {
            _model = model;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The key, not the name, is written to the add-in's filter and matched when the ticks are
        /// reloaded.
        /// </summary>
        public string GetLabelKey()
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

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Notifies even when the value is unchanged, so reloading the ticks raises an
                // event for every label.
                _isSelected = value;

                RaisePropertyChanged("IsSelected");
            }
        }

        #endregion

        #region Member Variables

        private readonly LabelViewModel _model;
        private bool _isSelected;

        #endregion
    }
}
