/*
 * Removes a label from storage by opening a transaction on the storage updater, removing the
 * entity that matches the view model's key, then committing.
 */
using Snippets.Storage.Entities.Models;
using Snippets.UI.ViewModels.Domain;

///
/// A command to delete the given Label
///
internal sealed class DeleteLabelCommand : CommandBase {


    private readonly LabelViewModel _viewModel;
    private readonly StorageUpdater _repository;

    public DeleteLabelCommand(LabelViewModel label, StorageUpdater repository) {
        _viewModel = label;
        _repository = repository;
    }

    //
    // Methods 
    //
    #region METHODS

    public override bool CanExecute(object parameter) {
        // Execute reads the view model's key with no null check, so a missing label has to disable
        // the command here.
        return _viewModel != null;
    }

    public override void Execute(object parameter) {
        EntityContext repositoryTransaction = _repository.BeginTransaction();
        repositoryTransaction.Remove<Label>(_viewModel.Key);
        repositoryTransaction.Commit();
    }

    #endregion
}
