/*
 * Hands a labels window the root container's read-only label collection, fetched from
 * LabelsContainer on every read rather than cached here.
 */
using System.Collections.ObjectModel;
using Snippets.UI.ViewModels.Domain;

namespace Snippets.UI.ViewModels
{
    public class LabelsWindowViewModel : ViewModelBase
    {
        private readonly DomainViewModelsContainer _rootContainer;

        public LabelsWindowViewModel(DomainViewModelsContainer rootContainer)
        {
            _rootContainer = rootContainer;
        }

        public ReadOnlyObservableCollection<LabelViewModel> Labels
        {
            get { return _rootContainer.LabelsContainer().Labels; }
        }
    }
}
