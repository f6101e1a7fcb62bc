/*
 * Command that switches its label into edit state; it can run only when it was built with a
 * non-null label.
 */
using Snippets.UI.ViewModels.Domain;

internal sealed class BeginLabelEditCommand : CommandBase
{
    private readonly LabelViewModel m_label;

    public BeginLabelEditCommand(LabelViewModel label)
    {
        m_label = label;
    }

    public override bool CanExecute(object parameter)
    {
        return !(m_label == null);
    }

    public override void Execute(object parameter)
    {
        m_label.InEditState = true;
    }
}
