using System.Collections.ObjectModel;
using Snippets.UI.ViewModels.Domain;

namespace Snippets.UI.ViewModels
{
    /// <summary>
    /// This exposes the shared label collection directly, so it reflects container changes without
    /// any copy of its own.
    /// </summary>
    public class LabelsWindowViewModel : ViewModelBase
    {
        private readonly RootContainer2 _rootContainer;

        public LabelsWindowViewModel(RootContainer2 rootContainer)
        {
            _rootContainer = rootContainer;
        }

        public ReadOnlyObservableCollection<LabelViewModel> Labels
        {
            get { return _rootContainer.LabelsContainer().Labels; }
        }
    }
}
