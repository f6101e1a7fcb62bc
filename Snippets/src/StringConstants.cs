/*
 * Orders sidebar items, sidebar contracts or change sets so that an item's ancestors within the
 * same list sort ahead of it, by counting how many parent links can be followed inside the list.
 * Depth comes from a recursive walk over a key-to-item dictionary, with type checks picking each
 * item's key and parent key. StringConstants holds SQL text, joined with the platform newline,
 * that inserts a ChangeSets row and creates that table.
 */
using Snippets.Storage.Entities.Models;
using Snippets.Sync.DataContracts;
using System;
using System.Collections.Generic;
using System.Linq;

internal static class SidebarItemSorter
{
    /// <summary>
    /// Sorts parent objects before child objects in a list.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list"></param>
    public static void SortByParentDepth<T>(List<T> list)
    {
        var xs = new Dictionary<string, T>();

        // A later item with the same key overwrites an earlier one, so depth lookups see only the
        // last.
        foreach (var item in list)
            xs[GetKey<T>(item)] = item;

        // Example: A with no parent has depth 0, B under A has 1, C under B has 2. List.Sort is
        // not stable, so items of equal depth may swap places.
        list.Sort((x, y) => { return GetRelationalLevel<T>(xs, x, 0).CompareTo(GetRelationalLevel<T>(xs, y, 0)); });
    }

    private static int GetRelationalLevel<T>(Dictionary<string, T> xs, T i, int level)
    {
        var key = GetParentKey<T>(i);

        if (key == null)
            return level;

        T item;
        // A parent key not present in the list ends the walk, so an item whose parent is elsewhere
        // sorts as a root.
        if (!xs.TryGetValue(key, out item))
            return level;

        return GetRelationalLevel<T>(xs, item, level + 1);
    }

    private static string GetKey<T>(T item)
    {
        if (item is SidebarItem)
            return (item as SidebarItem).Key;

        if (item is SidebarItemContract)
            return (item as SidebarItemContract).Key;

        if (item is ChangeSetContract)
            return (item as ChangeSetContract).ObjectKey;

        // Any element type other than the three handled ones throws, naming the type argument.
        throw new NotImplementedException(string.Format("{0}", typeof(T)));
    }

    private static string GetParentKey<T>(T item)
    {
        if (item is SidebarItem)
            return (item as SidebarItem).ParentKey;

        if (item is SidebarItemContract)
            return (item as SidebarItemContract).ParentKey;

        if (item is ChangeSetContract)
        {
            // A change set's parent is its "parent" change entry; the null Key check treats a
            // missing entry as no parent.
            var t = (item as ChangeSetContract).Changes.ToTable();

            var r = t.FirstOrDefault(x => x.Key == "parent");

            if (r.Key != null)
                return r.Value as string;
            else
                return null;
        }

        throw new NotImplementedException(string.Format("{0}", typeof(T)));
    }
}

/// <summary>
/// Provides extra methods to ease protocol development with cloud services.
/// </summary>
internal static class StringConstants
{
    /// <summary>
    /// Each @ name is a parameter placeholder matching one listed column.
    /// </summary>
    public static readonly string CompositeText = new[] {
            "INSERT INTO 'ChangeSets' (",
            "    'Key',",
            "    'ObjectKey',",
            "    'DeviceKey',",
            "    'Entity',",
            "    'Action',",
            "    'HasSent',",
            "    'Timestamp'",
            ") VALUES (",
            "@Key,",
            "@ObjectKey,",
            "@DeviceKey,",
            "@Entity,",
            "@Action,",
            "@HasSent,",
            "@Timestamp",
            ");",
        }.Aggregate((x, y) => x + Environment.NewLine + y);

    /// <summary>
    /// Devices is the only nullable column and the insert text above leaves it unset.
    /// </summary>
    public static readonly string CompositeAlternateText = new[] {
            "CREATE TABLE 'ChangeSets' (",
            "    'Key' varchar(22) NOT NULL, ",
            "    'ObjectKey' varchar(22) NOT NULL, ",
            "    'DeviceKey' varchar(22) NOT NULL, ",
            "    'Entity' varchar(max) NOT NULL, ",
            "    'Action' int NOT NULL, ",
            "    'HasSent' int NOT NULL, ",
            "    'Timestamp' varchar(27) NOT NULL, ",
            "    'Devices' varchar(max), ",
            "PRIMARY KEY ('Key')",
            ");",
        }.Aggregate((x, y) => x + Environment.NewLine + y);
}
