/*
 * Hides a highlight by setting its view model's IsHidden flag to true.
 */
using Snippets.UI.ViewModels.Domain;

///
/// A command to hide the given Highlight
///
internal sealed class HideHighlightCommand : CommandBase {

    private readonly HighlightViewModel _viewModel;

    public HideHighlightCommand(HighlightViewModel highlight) {
        _viewModel = highlight;
    }

    //
    // Methods 
    //
    #region METHODS

    public override bool CanExecute(object parameter) {
        // Execute writes to the view model without a null check, so this guard keeps it from
        // running without one.
        return _viewModel != null;
    }

    public override void Execute(object parameter) {
        _viewModel.IsHidden = true;
    }

    #endregion
}
