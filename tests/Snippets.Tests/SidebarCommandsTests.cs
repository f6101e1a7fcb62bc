/*
 * Tests label merging, label deletion and sidebar ordering against the entity store registered by
 * TestServices. Each test instance takes one StorageUpdater in its constructor and hands it back
 * in Dispose. The setup helpers Label, Snippet and Item all insert through Commit, which opens a
 * unit of work on that updater and commits it, so the commands under test see committed rows.
 * LinkedTo reads links back as the snippet keys linked to one label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Snippets.Storage.Entities.Models;
using Snippets.UI.ViewModels.Domain;
using Xunit;

/// <summary>
/// Label and sidebar commands against the entity store, through the program's units of work.
/// What goes through the main view model (AppShell) or App.Current cannot run here: WPF is absent.
/// </summary>
public class SidebarCommandsTests : IDisposable
{
    /// <summary>
    /// Field initializers run before the constructor body, so the store, and the service
    /// registration in Store, exist when the constructor creates the updater.
    /// </summary>
    readonly LinkRepository _store = Store();
    readonly StorageUpdater _updater;

    public SidebarCommandsTests()
    {
        // xUnit creates a new instance for each test, so each test gets its own updater, and
        // Dispose releases it.
        _updater = _store.CreateUpdater(false);
    }

    public void Dispose()
    {
        _store.ReleaseUpdater(_updater);
    }

    [Fact]
    public void MergingLabelsLinksEverySnippetToTheTargetAndDeletesTheSources()
    {
        var target = Label();
        var first = Label();
        var second = Label();
        var a = Snippet();
        var b = Snippet();
        var c = Snippet();
        // Snippet a is linked to both target and first, so after the merge target must list a only
        // once; b and c reach target only through the source labels.
        Commit(u =>
        {
            u.LinkWith<Snippet, Label>(a, target.Key);
            u.LinkWith<Snippet, Label>(a, first.Key);
            u.LinkWith<Snippet, Label>(b, first.Key);
            u.LinkWith<Snippet, Label>(c, second.Key);
        });

        MergeLabelsAction.Merge(_updater, new MergeLabelsParameters
        {
            TargetLabel = View(target),
            SourceLabels = new List<LabelViewModel> { View(first), View(second) }
        });

        // Both sides are sorted because link order is not asserted, and the expected list has
        // three entries, so a second link from a to target would fail the check.
        Assert.Equal(new[] { a, b, c }.OrderBy(k => k), LinkedTo(target.Key).OrderBy(k => k));
        Assert.Null(_store.Find<Label>(first.Key));
        Assert.Null(_store.Find<Label>(second.Key));
        Assert.Empty(LinkedTo(first.Key).Concat(LinkedTo(second.Key)));
    }

    [Fact]
    public void DeletingALabelRemovesItsLinks()
    {
        var label = Label();
        var snippet = Snippet();
        Commit(u => u.LinkWith<Snippet, Label>(snippet, label.Key));

        new DeleteLabelCommand(View(label), _updater).Execute(null);

        Assert.Null(_store.Find<Label>(label.Key));
        Assert.Empty(LinkedTo(label.Key));
        // The snippet itself remains; only its link to the deleted label is gone.
        Assert.NotNull(_store.Find<Snippet>(snippet));
    }

    [Fact]
    public void ANewItemGoesAfterTheLastSiblingAndRenumberingStopsAtTheHiddenFieldName()
    {
        var folder = Item(null, 0, SidebarItemTypeEnum.Folder);
        var x = Item(folder, 5, SidebarItemTypeEnum.Group);
        var y = Item(folder, 2, SidebarItemTypeEnum.Group);
        var drop = new SidebarItemDropCommand(null);
        // The folder's children have indexes 5 and 2, so the next index is 6; x has no children,
        // so its next index is 0.
        Assert.Equal(6, drop.GetNextIndex(folder));
        Assert.Equal(0, drop.GetNextIndex(x));

        // The order would be rewritten as y=0, x=1, but the field is named by a hidden string
        // (StringTable.wd(-644033720)), which names no SidebarItem property: nothing is stored.
        var unit = _updater.BeginTransaction();
        drop.PersistChildOrder(folder, unit);
        unit.Commit();

        // These indexes are read from the store after the commit, so they show what
        // PersistChildOrder stored: still 5 and 2.
        Assert.Equal(5, _store.Find<SidebarItem>(x).Index);
        Assert.Equal(2, _store.Find<SidebarItem>(y).Index);
    }

    /// <summary>
    /// The entity store as App registers it.
    /// </summary>
    static LinkRepository Store()
    {
        TestServices.Register();
        return ServiceLocator.Resolve<LinkRepository>();
    }

    Label Label()
    {
        var label = EntityFactory.CreateLabel();
        label.Name = label.Key;
        // The key doubles as the name, so every label this helper makes has a distinct name.
        Commit(u => u.Insert(label));
        return label;
    }

    string Snippet()
    {
        var snippet = EntityFactory.CreateSnippet(null);
        Commit(u => u.Insert(snippet));
        return snippet.Key;
    }

    string Item(string parentKey, int index, SidebarItemTypeEnum type)
    {
        var item = EntityFactory.CreateSidebarItem();
        item.ParentKey = parentKey;
        item.Index = index;
        item.Type = type;
        Commit(u => u.Insert(item));
        return item.Key;
    }

    LabelViewModel View(Label label)
    {
        return new LabelViewModel(label, _updater, null);
    }

    IEnumerable<string> LinkedTo(string labelKey)
    {
        // ToList takes a snapshot, so later changes to the store do not alter a list that has
        // already been read.
        return _store.GetLinks<Snippet, Label>().Where(l => l.Key2 == labelKey).Select(l => l.Key1).ToList();
    }

    void Commit(Action<EntityContext> work)
    {
        // If work throws, the unit is never committed and the test fails at that point.
        var unit = _updater.BeginTransaction();
        work(unit);
        unit.Commit();
    }
}
