using Snippets.UI.ViewModels.Domain;

/// <summary>
/// Puts a folder or group into inline rename mode.
/// </summary>
internal sealed class RenameSidebarItemAction : CommandBase
{
    private readonly SidebarItemViewModelBase m_item;

    public RenameSidebarItemAction(SidebarItemViewModelBase item)
    {
        m_item = item;
    }

    public override bool CanExecute(object parameter)
    {
        return m_item != null;
    }

    public override void Execute(object parameter)
    {
        m_item.InEditState = true;
    }
}
