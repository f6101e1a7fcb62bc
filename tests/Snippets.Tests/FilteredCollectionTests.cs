/*
 * These tests cover FilteredCollection, a view over an ObservableCollection that shows only the
 * items matching a predicate. The test shows the view checks an item again when that item raises
 * PropertyChanged. Two views with opposite predicates stand for the sidebar's all and trash lists.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Snippets.UI.ViewModels;
using Xunit;

public class FilteredCollectionTests
{
    /// <summary>
    /// A minimal item whose one property raises PropertyChanged on every set, which is the event
    /// the views watch.
    /// </summary>
    private sealed class Snippet : INotifyPropertyChanged
    {
        private bool _isInTrash;
        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsInTrash
        {
            get { return _isInTrash; }
            set { _isInTrash = value; PropertyChanged(this, new PropertyChangedEventArgs("IsInTrash")); }
        }
    }

    // The sidebar's "all" and "trash" lists are filtered lists over all snippets (AllSnippets/TrashElementViewModel).
    [Fact]
    public void ATrashedSnippetMovesFromAllToTrashAndBackWithSingleItemNotifications()
    {
        var a = new Snippet();
        var b = new Snippet();
        var snippets = new ObservableCollection<Snippet> { a, b };
        var all = new FilteredCollection<Snippet>(snippets, s => !s.IsInTrash);
        var trash = new FilteredCollection<Snippet>(snippets, s => s.IsInTrash);
        var actions = new List<NotifyCollectionChangedAction>();
        all.CollectionChanged += (o, e) => actions.Add(e.Action);

        a.IsInTrash = true;
        Assert.Equal(new[] { b }, all);
        Assert.Equal(new[] { a }, trash);

        a.IsInTrash = false;
        var c = new Snippet();
        snippets.Add(c);
        // a comes back ahead of b, its place in the source collection, not at the end of the view.
        Assert.Equal(new[] { a, b, c }, all);
        Assert.Empty(trash);
        // Each change arrives as a single-item action: Remove for a, Add when a returns, then Add
        // for c, with no Reset.
        Assert.Equal(new[] { NotifyCollectionChangedAction.Remove, NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Add }, actions.ToArray());
    }
}
