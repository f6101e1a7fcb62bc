/*
 * Turns data-store change snapshots into sync queue items and passes them to the sync transport.
 * Subscribe registers EnqueueSnapshot with the store, and each snapshot is queued on a
 * BatchWriter, which later runs QueueRunnableHandler on it. The handler converts removals into
 * deletes, updates into field edits and additions into upserts, then adds one link-list edit per
 * snippet whose label or sidebar links changed. Null items are dropped, and the rest are sent as
 * one array. Dispose stops the BatchWriter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Snippets.Storage;
using Snippets.Storage.Entities.Models;
using Snippets.Storage.SyncQueue;
using Snippets.Sync.SyncQueueSerialization;

sealed class SyncQueueBuilder: IDisposable
{
    readonly StorageUpdater _dataStore;
    readonly SyncTransport _syncQueueAccessor;
    readonly BatchWriter<DataSnapshot> _queue;

    public SyncQueueBuilder(StorageUpdater dataStore, SyncTransport syncQueueAccessor)
    {
        _dataStore = dataStore;
        _syncQueueAccessor = syncQueueAccessor;
        // The BatchWriter calls QueueRunnableHandler for each enqueued snapshot, so the conversion
        // work happens there rather than in the store's callback.
        _queue = new BatchWriter<DataSnapshot>(QueueRunnableHandler);
    }

    public void Subscribe()
    {
        // Subscribe and Unsubscribe pass the same method group on the same instance; the resulting
        // delegates compare equal, which lets the removal find the registered handler.
        _dataStore.AddSnapshotHandler(EnqueueSnapshot);
    }
    public void Unsubscribe()
    {
        _dataStore.RemoveSnapshotHandler(EnqueueSnapshot);
    }
    void EnqueueSnapshot(DataSnapshot snapshot)
    {
        _queue.Enqueue(snapshot);
    }
    /// <summary>
    /// Items are built in the order removals, updates, additions, then link edits, and are sent in
    /// that order as one batch.
    /// </summary>
    void QueueRunnableHandler(DataSnapshot snapshot)
    {
        var queueItems = new List<SyncQueueItem>();
        // Each Select uses the XToQueueable overload matching the element type: key strings become
        // deletes, NameValuePair items become field edits and entities become upserts.
        queueItems.AddRange(snapshot.RemovedLicenses().Select(LicenseToQueueable));
        queueItems.AddRange(snapshot.RemovedHighlights().Select(HighlightToQueueable));
        queueItems.AddRange(snapshot.RemovedLabels().Select(LabelToQueueable));
        queueItems.AddRange(snapshot.RemovedSidebarItems().Select(SidebarItemToQueueable));
        queueItems.AddRange(snapshot.RemovedSnippets().Select(SnippetToQueueable));
        queueItems.AddRange(snapshot.UpdateLicenses().Select(LicenseToQueueable));
        queueItems.AddRange(snapshot.UpdateHighlights().Select(HighlightToQueueable));
        queueItems.AddRange(snapshot.UpdateLabels().Select(LabelToQueueable));
        queueItems.AddRange(snapshot.UpdateSidebarItems().Select(SidebarItemToQueueable));
        queueItems.AddRange(snapshot.UpdateSnippets().Select(SnippetToQueueable));
        queueItems.AddRange(snapshot.Licenses().Select(LicenseToQueueable));
        queueItems.AddRange(snapshot.Highlights().Select(HighlightToQueueable));
        queueItems.AddRange(snapshot.Labels().Select(LabelToQueueable));
        // Sidebar items are copied into a new list first, so the sort does not reorder the
        // snapshot's own collection.
        var addedSidebarItems = new List<SidebarItem>(snapshot.SidebarItems());
        SidebarItemSorter.SortByParentDepth(addedSidebarItems);
        queueItems.AddRange(addedSidebarItems.Select(SidebarItemToQueueable));
        queueItems.AddRange(snapshot.Snippets().Select(SnippetToQueueable));

        // A set is used, so a snippet with several added or removed links still produces only one
        // edit item.
        var snippetsWithSidebarLinkChanges = new HashSet<string>();
        foreach (var link in snapshot.AddedLinksBetweenSnippetsAndSidebarItems())
        {
            snippetsWithSidebarLinkChanges.Add(link.Key1);
        }
        foreach (var link in snapshot.RemovedLinksBetweenSnippetsAndSidebarItems())
        {
            snippetsWithSidebarLinkChanges.Add(link.Key1);
        }
        {
            var snippetsWithLabelLinkChanges = new HashSet<string>();
            foreach (var link in snapshot.AddedLinksBetweenSnippetsAndLabels())
            {
                snippetsWithLabelLinkChanges.Add(link.Key1);
            }
            foreach (var link in snapshot.RemovedLinksBetweenSnippetsAndLabels())
            {
                snippetsWithLabelLinkChanges.Add(link.Key1);
            }
            queueItems.AddRange(snippetsWithSidebarLinkChanges.Select(SidebarKeysEditQueueable));
            queueItems.AddRange(snippetsWithLabelLinkChanges.Select(LabelKeysEditQueueable));
            
            // Upsert and field-edit builders return null for skipped or unserializable changes;
            // those are removed here before sending.
            queueItems.RemoveAll(o => Equals(o, null));

            // When a snapshot yields nothing, the transport is not called at all.
            if (queueItems.Any())
            {
                _syncQueueAccessor.Enqueue(queueItems.ToArray());
            }
        }
    }
    
    /// <summary>
    /// Serializes an entity by its runtime type. An unknown type, or a null result from
    /// EntityMapper, yields null, which QueueRunnableHandler removes.
    /// </summary>
    SyncQueueItem UpsertQueueable(object item, Type type, string key)
    {            
        object serialization;
        if (type == typeof(Snippet))
        {
            var snippet = (Snippet)item;
            
            // Link keys are read from LinkRepository when the handler runs, so they reflect the
            // store's state at that moment rather than at snapshot time.
            var labelKeys = ServiceLocator.Resolve<LinkRepository>().GetLinks<Snippet, Label>().Where(o => o.Key1 == snippet.Key)
                .Select(o => o.Key2)
                .ToArray();
            var sidebarKeys = ServiceLocator.Resolve<LinkRepository>().GetLinks<Snippet, SidebarItem>().Where(o => o.Key1 == snippet.Key)
                .Select(o => o.Key2)
                .ToArray();
            serialization = EntityMapper.ToSyncModel(snippet, sidebarKeys, labelKeys);
        }
        else if (type == typeof(SidebarItem))
        {
            serialization = EntityMapper.ToSyncModel((SidebarItem)item);
        }
        else if (type == typeof(Label))
        {
            serialization = EntityMapper.ToSyncModel((Label) item);
        }
        else if (type == typeof(Highlight))
        {
            serialization = EntityMapper.ToSyncModel((Highlight) item);
        }
        else if (type == typeof(License))
        {
            serialization = EntityMapper.ToSyncModel((License) item);
        }
        else
        {
            return null;
        }
        if(serialization == null)
            return null;
        return new SyncQueueItem(key, TypeToTypeEnum(type), QueueOperation.Upsert, SyncChangeSerializer.SerializeChanges(serialization));
    }
    /// <summary>
    /// The code treats item.GetName() as the entity key, GetValue() as the field name and GetData()
    /// as the new value.
    /// </summary>
    SyncQueueItem FieldEditQueueable(NameValuePair item, Type type)
    {
        if (type == typeof (Highlight) && item.GetValue() == Highlight.IsHiddenKey &&
            item.GetData() is bool && !(bool)item.GetData())
        {
            // This is so that if a deleted highlight was undeleted, that undelete action (and only that) is not synced.
            return null;
        }
        if (type == typeof (SidebarItem) && item.GetValue() == SidebarItem.IsExpandedKey)
        {
            // Don't sync the exposed 'is visual section' on sidebar items
            return null;
        }
        return new SyncQueueItem(item.GetName(), TypeToTypeEnum(type), QueueOperation.FieldEdit, SyncChangeSerializer.SerializeChanges(new FieldEditActionContainer{Edits = new[]{new FieldEditAction(item.GetValue(), item.GetData())}}));
    }
    /// <summary>
    /// Deletes carry only the key and kind, with no serialized payload.
    /// </summary>
    SyncQueueItem DeleteQueueable(string item, Type type)
    {
        return new SyncQueueItem(item, TypeToTypeEnum(type), QueueOperation.Delete, null);
    }
    /// <summary>
    /// Sends the snippet's full current label-key list, not the change; a snippet with no remaining
    /// links sends an empty array.
    /// </summary>
    SyncQueueItem LabelKeysEditQueueable(string key)
    {
        var labelKeys = ServiceLocator.Resolve<LinkRepository>().GetLinks<Snippet, Label>().Where(o => o.Key1 == key).Select(o=>o.Key2).ToArray();
        var value = new FieldEditActionContainer
        {
            Edits = new[]{new FieldEditAction(KeyNames.Snippet.LabelsKeys, labelKeys)}
        };
        return new SyncQueueItem(key, ItemKind.Snippet, QueueOperation.FieldEdit, SyncChangeSerializer.SerializeChanges(value));
    }
    SyncQueueItem SidebarKeysEditQueueable(string key)
    {
        var sidebarKeys = ServiceLocator.Resolve<LinkRepository>().GetLinks<Snippet, SidebarItem>().Where(o => o.Key1 == key).Select(o=>o.Key2).ToArray();
        var value = new FieldEditActionContainer
        {
            Edits = new[]{new FieldEditAction(KeyNames.Label.GroupsKeys, sidebarKeys)}
        };
        return new SyncQueueItem(key, ItemKind.Snippet, QueueOperation.FieldEdit, SyncChangeSerializer.SerializeChanges(value));
    }
    /// <summary>
    /// Maps exactly five entity types; any other type throws ArgumentException. This class passes
    /// only those five.
    /// </summary>
    static ItemKind TypeToTypeEnum(Type type)
    {
        if (type == typeof(Snippet))
            return ItemKind.Snippet;
        if (type == typeof(SidebarItem))
            return ItemKind.Sidebar;
        if (type == typeof(Label))
            return ItemKind.Label;
        if (type == typeof(Highlight))
            return ItemKind.Highlight;
        if (type == typeof(License))
            return ItemKind.License;
        throw new ArgumentException("Type not recognized: " + type);
    }
    public void Dispose()
    {
        _queue.Stop();
    }
    /// <summary>
    /// These three sets of overloads only fix the entity type; they route a key to DeleteQueueable,
    /// a NameValuePair to FieldEditQueueable and an entity to UpsertQueueable.
    /// </summary>
    SyncQueueItem LicenseToQueueable(string item)
    {
        return DeleteQueueable(item, typeof(License));
    }
    SyncQueueItem HighlightToQueueable(string item)
    {
        return DeleteQueueable(item, typeof(Highlight));
    }
    SyncQueueItem LabelToQueueable(string item)
    {
        return DeleteQueueable(item, typeof(Label));
    }
    SyncQueueItem SidebarItemToQueueable(string item)
    {
        return DeleteQueueable(item, typeof(SidebarItem));
    }
    SyncQueueItem SnippetToQueueable(string item)
    {
        return DeleteQueueable(item, typeof(Snippet));
    }
    SyncQueueItem LicenseToQueueable(NameValuePair item)
    {
        return FieldEditQueueable(item, typeof (License));
    }
    SyncQueueItem HighlightToQueueable(NameValuePair item)
    {
        return FieldEditQueueable(item, typeof(Highlight));
    }
    SyncQueueItem LabelToQueueable(NameValuePair item)
    {
        return FieldEditQueueable(item, typeof(Label));
    }
    SyncQueueItem SidebarItemToQueueable(NameValuePair item)
    {
        return FieldEditQueueable(item, typeof(SidebarItem));
    }
    SyncQueueItem SnippetToQueueable(NameValuePair item)
    {
        return FieldEditQueueable(item, typeof(Snippet));
    }
    SyncQueueItem LicenseToQueueable(License item)
    {
        return UpsertQueueable(item, typeof(License), item.Key);
    }
    SyncQueueItem HighlightToQueueable(Highlight item)
    {
        return UpsertQueueable(item, typeof(Highlight), item.Key);
    }
    SyncQueueItem LabelToQueueable(Label item)
    {
        return UpsertQueueable(item, typeof(Label), item.Key);
    }
    SyncQueueItem SidebarItemToQueueable(SidebarItem item)
    {
        return UpsertQueueable(item, typeof(SidebarItem), item.Key);
    }
    SyncQueueItem SnippetToQueueable(Snippet item)
    {
        return UpsertQueueable(item, typeof(Snippet), item.Key);
    }
}
