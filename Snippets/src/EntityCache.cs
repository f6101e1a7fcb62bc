/*
 * Keeps an in-memory copy of five entity kinds, each in a dictionary by Key, plus two link sets
 * that pair a snippet key (Key1) with a sidebar item or label key (Key2). One ReaderWriterLockSlim
 * guards all of it: the four readers take the read lock and pick a collection by exact type
 * comparison, while Apply takes the write lock. Apply works through a ChangeSet in a fixed order:
 * additions, property updates, removals with their cascades, then link additions and removals. The
 * returned DataSnapshot records only what actually changed, including cascaded edits the ChangeSet
 * did not list.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

using System.Threading;
using Link = Snippets.Storage.Entities.Models.Link;
using Snippets.Storage.Entities.Models;

internal sealed class EntityCache
{
    /// <summary>
    /// Many readers may hold this at once, while Apply's write lock excludes them all, so no reader
    /// sees a half-applied ChangeSet.
    /// </summary>
    private readonly ReaderWriterLockSlim rwAccess;

    /// <summary>
    /// Filled once by the constructor and changed afterwards only inside Apply, under the write
    /// lock.
    /// </summary>
    private readonly Dictionary<string, Snippet> snippets;
    private readonly Dictionary<string, SidebarItem> sidebarItems;
    private readonly Dictionary<string, Label> labels;
    private readonly Dictionary<string, Highlight> highlights;
    private readonly Dictionary<string, License> licenses;

    /// <summary>
    /// Each link holds the snippet key as Key1, which is why the reversed-type branches below swap
    /// the keys.
    /// </summary>
    private readonly LinkCollection linksBetweenSnippetsAndSidebarItems;
    private readonly LinkCollection linksBetweenSnippetsAndLabels;

    public EntityCache(IEnumerable<Snippet> snippets,
                         IEnumerable<SidebarItem> sidebarItems,
                         IEnumerable<Label> labels,
                         IEnumerable<Highlight> highlights,
                         IEnumerable<License> licenses,
                         IEnumerable<Link> linksBetweenSnippetsAndSidebarItems,
                         IEnumerable<Link> linksBetweenSnippetsAndLabels)
    {
        this.rwAccess = new ReaderWriterLockSlim();

        // ToDictionary throws when two entities share a Key or a Key is null, so the constructor
        // fails on such input.
        this.snippets = snippets.ToDictionary(c => c.Key, c => c);
        this.sidebarItems = sidebarItems.ToDictionary(c => c.Key, c => c);
        this.labels = labels.ToDictionary(c => c.Key, c => c);
        this.highlights = highlights.ToDictionary(c => c.Key, c => c);
        this.licenses = licenses.ToDictionary(c => c.Key, c => c);

        this.linksBetweenSnippetsAndSidebarItems = new LinkCollection(linksBetweenSnippetsAndSidebarItems);
        this.linksBetweenSnippetsAndLabels = new LinkCollection(linksBetweenSnippetsAndLabels);
    }

    /// <summary>
    /// Gets every cached entity of one type.
    /// </summary>
    public IEnumerable<T> GetAll<T>() where T : class
    {
        // The entities are copied under the lock, so a later Apply does not change or break the
        // returned sequence.
        this.rwAccess.EnterReadLock();

        // The copied lists share the entity objects with the cache, so property updates made later
        // by Apply show through them.
        try
        {
            if (typeof(T) == typeof(Snippet))
                return this.snippets.Values.Cast<T>().ToList();
            if (typeof(T) == typeof(SidebarItem))
                return this.sidebarItems.Values.Cast<T>().ToList();
            if (typeof(T) == typeof(Label))
                return this.labels.Values.Cast<T>().ToList();
            if (typeof(T) == typeof(Highlight))
                return this.highlights.Values.Cast<T>().ToList();
            if (typeof(T) == typeof(License))
                return this.licenses.Values.Cast<T>().ToList();

            // The match is exact type equality, so a subclass or an interface such as IEntity also
            // ends up here.
            throw new NotSupportedException(string.Format(@"Tried to get objects of TYPE: {0}, but this type o' object ain't supposed to be cachahable.", typeof(T)));
        }
        finally
        {
            this.rwAccess.ExitReadLock();
        }
    }

    /// <summary>
    /// Attempts to find an object with key into the cache and tries to retrieve it.
    /// </summary>
    public T Find<T>(string key) where T : class
    {
        this.rwAccess.EnterReadLock();

        try
        {
            // A missing key yields null. A null key makes TryGetValue throw. The `as T` cast
            // cannot fail, because T was just shown to be that type.
            if (typeof(T) == typeof(Snippet))
            {
                Snippet result;
                return this.snippets.TryGetValue(key, out result) ? result as T : default(T);
            }
            else if (typeof(T) == typeof(SidebarItem))
            {
                SidebarItem result;
                return this.sidebarItems.TryGetValue(key, out result) ? result as T : default(T);
            }
            else if (typeof(T) == typeof(Label))
            {
                Label result;
                return this.labels.TryGetValue(key, out result) ? result as T : default(T);
            }
            else if (typeof(T) == typeof(Highlight))
            {
                Highlight result;
                return this.highlights.TryGetValue(key, out result) ? result as T : default(T);
            }
            else if (typeof(T) == typeof(License))
            {
                License result;
                return this.licenses.TryGetValue(key, out result) ? result as T : default(T);
            }

            throw new NotSupportedException(string.Format(@"Tried to get objects of TYPE: {0}, but this type o' object ain't supposed to be cachahable.", typeof(T)));
        }
        finally
        {
            this.rwAccess.ExitReadLock();
        }
    }

    /// <summary>
    /// Returns whether there is a link between two.
    /// </summary>
    public bool AreLinked<T1, T2>(string key1, string key2) where T1 : class
                                                             where T2 : class
    {
        this.rwAccess.EnterReadLock();

        try
        {
            // Either type order is accepted, and the keys are swapped so the snippet key is always
            // checked as Key1. For example, AreLinked<Label, Snippet>("l1", "s1") checks
            // ContainsKeys("s1", "l1").
            if (typeof(T1) == typeof(Snippet) && typeof(T2) == typeof(SidebarItem))
                return this.linksBetweenSnippetsAndSidebarItems.ContainsKeys(key1, key2);

            if (typeof(T1) == typeof(SidebarItem) && typeof(T2) == typeof(Snippet))
                return this.linksBetweenSnippetsAndSidebarItems.ContainsKeys(key2, key1);

            if (typeof(T1) == typeof(Snippet) && typeof(T2) == typeof(Label))
                return this.linksBetweenSnippetsAndLabels.ContainsKeys(key1, key2);

            if (typeof(T1) == typeof(Label) && typeof(T2) == typeof(Snippet))
                return this.linksBetweenSnippetsAndLabels.ContainsKeys(key2, key1);

            // Pairs without a link set, such as Snippet with Highlight or SidebarItem with Label,
            // throw.
            throw new NotSupportedException(string.Format(@"Tried to check whether there is a link between: {0} and {1}, but are not linkable!", typeof(T1), typeof(T2)));
        }
        finally
        {
            this.rwAccess.ExitReadLock();
        }
    }

    /// <summary>
    /// Returns links between two.
    /// </summary>
    public IEnumerable<Link> GetLinks<T1, T2>() where T1 : class, IEntity
                                                where T2 : class, IEntity
    {
        this.rwAccess.EnterReadLock();

        try
        {
            // Every case returns a copy made under the lock; the reversed cases hold swapped Link
            // pairs.
            if (typeof(T1) == typeof(Snippet) && typeof(T2) == typeof(SidebarItem))
                return this.linksBetweenSnippetsAndSidebarItems.ToList();

            // Each Link is rebuilt with its keys swapped, so Key1 always belongs to T1.
            if (typeof(T1) == typeof(SidebarItem) && typeof(T2) == typeof(Snippet))
                return this.linksBetweenSnippetsAndSidebarItems.Select(c => new Link(c.Key2, c.Key1)).ToList();

            if (typeof(T1) == typeof(Snippet) && typeof(T2) == typeof(Label))
                return this.linksBetweenSnippetsAndLabels.ToList();

            if (typeof(T1) == typeof(Label) && typeof(T2) == typeof(Snippet))
                return this.linksBetweenSnippetsAndLabels.Select(c => new Link(c.Key2, c.Key1)).ToList();

            throw new NotSupportedException(string.Format(@"Tried to check whether there is a link between: {0} and {1}, but are not linkable!", typeof(T1), typeof(T2)));
        }
        finally
        {
            this.rwAccess.ExitReadLock();
        }
    }

    /// <summary>
    /// Updates the cache with new object values.
    /// </summary>
    private static bool UpdateObjectCache(object obj, string key, object value)
    {
        // The key is a property name, matched case-sensitively against public properties. An
        // unknown name returns false, and the caller then skips the update.
        var property = obj.GetType().GetProperty(key);

        if (property != null)
        {
            // A value of the wrong type, or a property with no setter, makes SetValue throw out of
            // Apply.
            property.SetValue(obj, value, BindingFlags.SetProperty, null, null, null);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Applies a unit of work to the cache and returns what it really changed.
    /// </summary>
    public DataSnapshot Apply(ChangeSet changes)
    {
        // This is entered before the try, so the finally only ever releases a lock that was
        // actually taken.
        this.rwAccess.EnterWriteLock();

        var retVal = new DataSnapshot();

        try
        {
            foreach (var snippet in changes.AddedSnippets())
            {
                // An existing key is kept and not overwritten, and the duplicate is left out of
                // the snapshot.
                if (this.snippets.ContainsKey(snippet.Key))
                    continue;

                this.snippets[snippet.Key] = snippet;

                retVal.Snippets().Add(snippet);
            }

            foreach (var sidebarItem in changes.AddedSidebarItems())
            {
                if (this.sidebarItems.ContainsKey(sidebarItem.Key))
                    continue;

                this.sidebarItems[sidebarItem.Key] = sidebarItem;

                retVal.SidebarItems().Add(sidebarItem);
            }

            foreach (var label in changes.AddedLabels())
            {
                if (this.labels.ContainsKey(label.Key))
                    continue;

                this.labels[label.Key] = label;

                retVal.Labels().Add(label);
            }

            foreach (var highlight in changes.AddedHighlights())
            {
                if (this.highlights.ContainsKey(highlight.Key))
                    continue;

                this.highlights[highlight.Key] = highlight;

                retVal.Highlights().Add(highlight);
            }

            foreach(var license in changes.AddedLicenses())
            {
                if (this.licenses.ContainsKey(license.Key))
                    continue;

                this.licenses[license.Key] = license;

                retVal.Licenses().Add(license);
            }

            // Each pair names the entity key (GetName), the property (GetValue) and the new value
            // (GetData). Updates run after additions, so they can target an entity added in the
            // same ChangeSet. An unknown entity or property is skipped silently.
            foreach (var update in changes.UpdateSnippets())
            {
                Snippet daSnippet;
                if(this.snippets.TryGetValue(update.GetName(), out daSnippet))
                {
                    if (!UpdateObjectCache(daSnippet, update.GetValue(), update.GetData()))
                        continue;

                    retVal.UpdateSnippets().Add(update);
                }
            }

            foreach (var update in changes.UpdateSidebarItems())
            {
                SidebarItem daSidebarItem;
                if (this.sidebarItems.TryGetValue(update.GetName(), out daSidebarItem))
                {
                    if (!UpdateObjectCache(daSidebarItem, update.GetValue(), update.GetData()))
                        continue;

                    retVal.UpdateSidebarItems().Add(update);
                }
            }

            foreach (var update in changes.UpdateLabels())
            {
                Label daLabel;
                if(this.labels.TryGetValue(update.GetName(), out daLabel))
                {
                    if (!UpdateObjectCache(daLabel, update.GetValue(), update.GetData()))
                        continue;

                    retVal.UpdateLabels().Add(update);
                }
            }

            foreach (var update in changes.UpdateHighlights())
            {
                Highlight daHighlight;
                if (this.highlights.TryGetValue(update.GetName(), out daHighlight))
                {
                    if (!UpdateObjectCache(daHighlight, update.GetValue(), update.GetData()))
                        continue;

                    retVal.UpdateHighlights().Add(update);
                }
            }

            foreach (var update in changes.UpdateLicenses())
            {
                License daLicense;
                if (this.licenses.TryGetValue(update.GetName(), out daLicense))
                {
                    if (!UpdateObjectCache(daLicense, update.GetValue(), update.GetData()))
                        continue;

                    retVal.UpdateLicenses().Add(update);
                }
            }

            // Links naming the key are cleared even when the snippet itself was no longer cached.
            foreach (var removedKey in changes.RemovedSnippets())
            {
                // Remove the actual object itself.
                if (this.snippets.Remove(removedKey))
                    retVal.RemovedSnippets().Add(removedKey);

                // Get related links
                foreach(var linkToRemove in this.linksBetweenSnippetsAndSidebarItems.Where(c => c.Key1.Equals(removedKey)).ToArray())
                {
                    // If for some reason we hadn't removed the links, 
                    // when the relational object was removed... then we'll attempt to do so now.
                    if (this.linksBetweenSnippetsAndSidebarItems.Remove(linkToRemove))
                        retVal.RemovedLinksBetweenSnippetsAndSidebarItems().Add(linkToRemove);
                }

                foreach (var linkToRemove in this.linksBetweenSnippetsAndLabels.Where(c => c.Key1.Equals(removedKey)).ToArray())
                {
                    // If for some reason we hadn't removed the links, 
                    // when the relational object was removed... then we'll attempt to do so now.
                    if (this.linksBetweenSnippetsAndLabels.Remove(linkToRemove))
                        retVal.RemovedLinksBetweenSnippetsAndLabels().Add(linkToRemove);
                }
            }

            foreach (var removedKey in changes.RemovedSidebarItems())
            {
                if (this.sidebarItems.Remove(removedKey))
                    retVal.RemovedSidebarItems().Add(removedKey);

                // Sidebar item keys sit in Key2 of these links.
                foreach (var linkToRemove in this.linksBetweenSnippetsAndSidebarItems.Where(c => c.Key2.Equals(removedKey)).ToArray())
                {
                    if (this.linksBetweenSnippetsAndSidebarItems.Remove(linkToRemove))
                        retVal.RemovedLinksBetweenSnippetsAndSidebarItems().Add(linkToRemove);
                }

                // Only direct children are touched; a child's own children keep their ParentKey.
                foreach (var descendent in this.sidebarItems.Values.Where(c => c.ParentKey == removedKey))
                {
                    // If the snapshot already holds a ParentKey update for this child, the child
                    // is left unchanged. This keeps at most one ParentKey entry per child.
                    if (!retVal.UpdateSidebarItems().Any(c => c.GetName() == descendent.Key && c.GetValue() == @"ParentKey"))
                    {
                        descendent.ParentKey = null;
                        retVal.UpdateSidebarItems().Add(new NameValuePair(descendent.Key, @"ParentKey", null));
                    }
                }
            }

            foreach (var removedKey in changes.RemovedLabels())
            {
                if (this.labels.Remove(removedKey))
                    retVal.RemovedLabels().Add(removedKey);

                // Label keys sit in Key2, just as sidebar item keys do.
                foreach (var linkToRemove in this.linksBetweenSnippetsAndLabels.Where(c => c.Key2.Equals(removedKey)).ToArray())
                {
                    if (this.linksBetweenSnippetsAndLabels.Remove(linkToRemove))
                        retVal.RemovedLinksBetweenSnippetsAndLabels().Add(linkToRemove);
                }
            }

            foreach (var removedKey in changes.RemovedHighlights())
            {
                if (this.highlights.Remove(removedKey))
                    retVal.RemovedHighlights().Add(removedKey);

                // Snippets pointing at a removed highlight are moved to the default highlight, or,
                // when none is marked IsDefault, to the first one left. With no highlight left,
                // First() throws and the earlier steps stay applied, because nothing is rolled back.
                foreach (var snippet in this.snippets.Values.Where(c => c.HighlightKey == removedKey))
                {
                    // The same guard as for ParentKey: a snippet whose HighlightKey is already in
                    // the snapshot is not changed again.
                    if (!retVal.UpdateSnippets().Any(c => c.GetName() == snippet.Key && c.GetValue() == @"HighlightKey"))
                    {
                        // This lookup runs after the Remove above, so the removed highlight is
                        // never picked. For example, removing "h1" with only "h2" left moves every
                        // snippet on "h1" to "h2".
                        var replacement = this.highlights.Values.FirstOrDefault(c => c.IsDefault);

                        if (replacement == null)
                            replacement = this.highlights.Values.First();

                        snippet.HighlightKey = replacement.Key;
                        retVal.UpdateSnippets().Add(new NameValuePair(snippet.Key, @"HighlightKey", replacement.Key));
                    }
                }
            }

            foreach (var removedKey in changes.RemovedLicenses())
            {
                if (this.licenses.Remove(removedKey))
                    retVal.RemovedLicenses().Add(removedKey);

                // Snippets lose their license rather than move to another one, so LicenseKey
                // becomes null.
                foreach (var snippet in this.snippets.Values.Where(c => c.LicenseKey == removedKey))
                {
                    if (!retVal.UpdateSnippets().Any(c => c.GetName() == snippet.Key && c.GetValue() == @"LicenseKey"))
                    {
                        snippet.LicenseKey = null;
                        retVal.UpdateSnippets().Add(new NameValuePair(snippet.Key, @"LicenseKey", null));
                    }
                }
            }

            // Only links the collection reports as newly added reach the snapshot. In each link
            // set, additions run before removals.
            foreach (var linkToAdd in changes.AddedLinksBetweenSnippetsAndSidebarItems())
            {
                if (this.linksBetweenSnippetsAndSidebarItems.Add(linkToAdd))
                    retVal.AddedLinksBetweenSnippetsAndSidebarItems().Add(linkToAdd);
            }

            foreach (var linkToRemove in changes.RemovedLinksBetweenSnippetsAndSidebarItems())
            {
                // Removing a link that is not present returns false and leaves no entry in the
                // snapshot.
                if (this.linksBetweenSnippetsAndSidebarItems.Remove(linkToRemove))
                    retVal.RemovedLinksBetweenSnippetsAndSidebarItems().Add(linkToRemove);
            }

            foreach (var linkToAdd in changes.AddedLinksBetweenSnippetsAndLabels())
            {
                if (this.linksBetweenSnippetsAndLabels.Add(linkToAdd))
                    retVal.AddedLinksBetweenSnippetsAndLabels().Add(linkToAdd);
            }

            foreach (var linkToRemove in changes.RemovedLinksBetweenSnippetsAndLabels())
            {
                if (this.linksBetweenSnippetsAndLabels.Remove(linkToRemove))
                    retVal.RemovedLinksBetweenSnippetsAndLabels().Add(linkToRemove);
            }
        }
        finally
        {
            // The lock is released even when a step throws, but the steps that already ran stay
            // applied.
            this.rwAccess.ExitWriteLock();
        }

        // The snapshot is returned only when every step succeeds; after an exception, the caller
        // does not learn what was partly applied.
        return retVal;
    }
}
