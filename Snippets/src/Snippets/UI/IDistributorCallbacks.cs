using System;

namespace Snippets.UI
{
    /// <summary>
    /// What the Distributors window's view model asks of the panel of an installed add-in: it hears
    /// when the user ticks or clears an item of the group, highlight or label checklist, and can show
    /// the panel's first tab again.
    /// </summary>
    public interface IDistributorCallbacks
    {
        event Action UserChangedGroupsList;

        event Action UserChangedHighlightsList;

        event Action UserChangedLabelsList;

        void SelectFirstTab();
    }
}
