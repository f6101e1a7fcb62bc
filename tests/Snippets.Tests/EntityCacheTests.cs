/*
 * These tests cover EntityCache.Apply. It takes a ChangeSet, updates the cache's entities and
 * links, and returns a snapshot of every change made, including follow-on edits the ChangeSet did
 * not name. Removing a label or sidebar item also drops its links. Removing a sidebar item clears
 * its children's ParentKey, and removing a highlight moves its snippets to another highlight. The
 * last test checks that enumerations begun before an Apply keep their earlier contents.
 */
using System.Linq;
using Snippets.Storage.Entities.Models;
using Xunit;

public class EntityCacheTests
{
    /// <summary>
    /// The cache takes licenses, but these tests use none, so an empty array goes in. Sidebar links
    /// come before label links in the argument order.
    /// </summary>
    static EntityCache NewCache(Snippet[] snippets, SidebarItem[] sidebarItems, Label[] labels, Highlight[] highlights, Link[] sidebarLinks, Link[] labelLinks)
    {
        return new EntityCache(snippets, sidebarItems, labels, highlights, new License[0], sidebarLinks, labelLinks);
    }

    [Fact]
    public void RemovingALabelDropsItsLinks()
    {
        var cache = NewCache(new[] { new Snippet { Key = "s" } }, new SidebarItem[0],
                             new[] { new Label { Key = "l1" }, new Label { Key = "l2" } }, new Highlight[0],
                             new Link[0], new[] { new Link("s", "l1"), new Link("s", "l2") });
        var changes = new ChangeSet();
        changes.RemovedLabels().Add("l1");

        var snapshot = cache.Apply(changes);

        Assert.Equal(new[] { "l1" }, snapshot.RemovedLabels());
        // Only the label was named in the ChangeSet, yet the snapshot also reports the s–l1 link
        // it dropped. The s–l2 link stays.
        Assert.Equal(new[] { new Link("s", "l1") }, snapshot.RemovedLinksBetweenSnippetsAndLabels());
        Assert.False(cache.AreLinked<Snippet, Label>("s", "l1"));
        Assert.True(cache.AreLinked<Snippet, Label>("s", "l2"));
    }

    [Fact]
    public void RemovingASidebarItemReleasesItsChildrenAndDropsItsLinks()
    {
        var child = new SidebarItem { Key = "child", ParentKey = "folder" };
        var cache = NewCache(new[] { new Snippet { Key = "s" } },
                             new[] { new SidebarItem { Key = "folder" }, child }, new Label[0], new Highlight[0],
                             new[] { new Link("s", "folder") }, new Link[0]);
        var changes = new ChangeSet();
        changes.RemovedSidebarItems().Add("folder");

        var snapshot = cache.Apply(changes);

        // The cache holds the same child instance it was given, so the release of its parent shows
        // on that object directly.
        Assert.Null(child.ParentKey);
        // The follow-on edit names the child's key through GetName and the changed property
        // through GetValue.
        var edit = Assert.Single(snapshot.UpdateSidebarItems());
        Assert.Equal("child", edit.GetName());
        Assert.Equal("ParentKey", edit.GetValue());
        Assert.Equal(new[] { new Link("s", "folder") }, snapshot.RemovedLinksBetweenSnippetsAndSidebarItems());
        Assert.Empty(cache.GetLinks<Snippet, SidebarItem>());
    }

    [Fact]
    public void RemovingAHighlightMovesItsSnippetsToTheDefaultOne()
    {
        var snippet = new Snippet { Key = "s", HighlightKey = "old" };
        var cache = NewCache(new[] { snippet, new Snippet { Key = "t", HighlightKey = "other" } }, new SidebarItem[0], new Label[0],
                             new[] { new Highlight { Key = "old" }, new Highlight { Key = "other" }, new Highlight { Key = "default", IsDefault = true } },
                             new Link[0], new Link[0]);
        var changes = new ChangeSet();
        changes.RemovedHighlights().Add("old");

        var snapshot = cache.Apply(changes);

        Assert.Equal("default", snippet.HighlightKey);
        var edit = Assert.Single(snapshot.UpdateSnippets());
        Assert.Equal("s", edit.GetName());
        // For a snippet edit, GetData carries the new highlight key.
        Assert.Equal("default", edit.GetData());
        Assert.Equal(new[] { "old" }, snapshot.RemovedHighlights());

        // With no default highlight, they go to one of those left.
        cache = NewCache(new[] { snippet }, new SidebarItem[0], new Label[0],
                         new[] { new Highlight { Key = "a" }, new Highlight { Key = "b" }, new Highlight { Key = "c" } },
                         new Link[0], new Link[0]);
        snippet.HighlightKey = "a";
        changes = new ChangeSet();
        changes.RemovedHighlights().Add("a");

        cache.Apply(changes);

        // Without a default, the replacement is not fixed to one highlight, so either remaining
        // key passes.
        Assert.Contains(snippet.HighlightKey, new[] { "b", "c" });
    }

    [Fact]
    public void WhatAReadReturnsIsNotChangedByALaterApply()
    {
        var cache = NewCache(new[] { new Snippet { Key = "s1" }, new Snippet { Key = "s2" } }, new SidebarItem[0],
                             new[] { new Label { Key = "l" } }, new Highlight[0], new Link[0], new[] { new Link("s1", "l"), new Link("s2", "l") });
        // Both enumerations start, and move one step, before the Apply below.
        var snippets = cache.GetAll<Snippet>().GetEnumerator();
        var links = cache.GetLinks<Label, Snippet>().GetEnumerator();
        Assert.True(snippets.MoveNext());
        Assert.True(links.MoveNext());

        var changes = new ChangeSet();
        changes.AddedSnippets().Add(new Snippet { Key = "s3" });
        changes.AddedLinksBetweenSnippetsAndLabels().Add(new Link("s3", "l"));
        cache.Apply(changes);

        // Two snippets and two links existed when enumeration began. So each enumerator yields
        // exactly one more item and ends, though s3 and its link were added.
        Assert.True(snippets.MoveNext());
        Assert.False(snippets.MoveNext());
        Assert.True(links.MoveNext());
        Assert.False(links.MoveNext());
    }
}
