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
        _queue = new BatchWriter<DataSnapshot>(QueueRunnableHandler);
    }

    public void Subscribe()
    {
        _dataStore.AddSnapshotHandler(EnqueueSnapshot);
    }
    public void Unsubscribe()
    {
        _dataStore.RemoveSnapshotHandler(EnqueueSnapshot);
    }
    void EnqueueSnapshot(DataSnapshot accessor)
    {
        _queue.Enqueue(accessor);
    }
    void QueueRunnableHandler(DataSnapshot accessor)
    {
        var snippetsOnQueue = new List<SyncQueueItem>();
        snippetsOnQueue.AddRange(accessor.RemovedLicenses().Select(LicenseToQueueable));
        snippetsOnQueue.AddRange(accessor.RemovedHighlights().Select(HighlightToQueueable));
        snippetsOnQueue.AddRange(accessor.RemovedLabels().Select(LabelToQueueable));
        snippetsOnQueue.AddRange(accessor.RemovedSidebarItems().Select(SidebarItemToQueueable));
        snippetsOnQueue.AddRange(accessor.RemovedSnippets().Select(SnippetToQueueable));
        snippetsOnQueue.AddRange(accessor.UpdateLicenses().Select(LicenseToQueueable));
        snippetsOnQueue.AddRange(accessor.UpdateHighlights().Select(HighlightToQueueable));
        snippetsOnQueue.AddRange(accessor.UpdateLabels().Select(LabelToQueueable));
        snippetsOnQueue.AddRange(accessor.UpdateSidebarItems().Select(SidebarItemToQueueable));
        snippetsOnQueue.AddRange(accessor.UpdateSnippets().Select(SnippetToQueueable));
        snippetsOnQueue.AddRange(accessor.Licenses().Select(LicenseToQueueable));
        snippetsOnQueue.AddRange(accessor.Highlights().Select(HighlightToQueueable));
        snippetsOnQueue.AddRange(accessor.Labels().Select(LabelToQueueable));
        var sidebarsOnQueue = new List<SidebarItem>(accessor.SidebarItems());
        SidebarItemSorter.SortByParentDepth(sidebarsOnQueue);
        snippetsOnQueue.AddRange(sidebarsOnQueue.Select(SidebarItemToQueueable));
        snippetsOnQueue.AddRange(accessor.Snippets().Select(SnippetToQueueable));

        var multiSnippetDependendants = new HashSet<string>();
        foreach (var link in accessor.AddedLinksBetweenSnippetsAndSidebarItems())
        {
            multiSnippetDependendants.Add(link.Key1);
        }
        foreach (var link in accessor.RemovedLinksBetweenSnippetsAndSidebarItems())
        {
            multiSnippetDependendants.Add(link.Key1);
        }
        {
            var multiLabelDependendants = new HashSet<string>();
            foreach (var link in accessor.AddedLinksBetweenSnippetsAndLabels())
            {
                multiLabelDependendants.Add(link.Key1);
            }
            foreach (var link in accessor.RemovedLinksBetweenSnippetsAndLabels())
            {
                multiLabelDependendants.Add(link.Key1);
            }
            snippetsOnQueue.AddRange(multiSnippetDependendants.Select(LabelItemToQueueable));
            snippetsOnQueue.AddRange(multiLabelDependendants.Select(SnippetItemToQueueable));
            
            snippetsOnQueue.RemoveAll(o => Equals(o, null));

            if (snippetsOnQueue.Any())
            {
                _syncQueueAccessor.Enqueue(snippetsOnQueue.ToArray());
            }
        }
    }
    
    SyncQueueItem Unqueueable(object item, Type type, string key)
    {            
        object serialization;
        if (type == typeof(Snippet))
        {
            var snippet = (Snippet)item;
            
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
    SyncQueueItem FieldEditQueueable(NameValuePair item, Type type)
    {
        if (type == typeof (Highlight) && item.GetValue() == Highlight.IsDisabledKey &&
            item.GetData() is bool && !(bool)item.GetData())
        {
            // This is so that if a deleted highlight was undeleted, that undelete action (and only that) is not synced.
            return null;
        }
        if (type == typeof (SidebarItem) && item.GetValue() == SidebarItem.IsVisualSectionKey)
        {
            // Don't sync the exposed 'is visual section' on sidebar items
            return null;
        }
        return new SyncQueueItem(item.GetName(), TypeToTypeEnum(type), QueueOperation.FieldEdit, SyncChangeSerializer.SerializeChanges(new FieldEditActionContainer{Edits = new[]{new FieldEditAction(item.GetValue(), item.GetData())}}));
    }
    SyncQueueItem ItemToQueueable(string item, Type type)
    {
        return new SyncQueueItem(item, TypeToTypeEnum(type), QueueOperation.Delete, null);
    }
    SyncQueueItem SnippetItemToQueueable(string key)
    {
        var labelKeys = ServiceLocator.Resolve<LinkRepository>().GetLinks<Snippet, Label>().Where(o => o.Key1 == key).Select(o=>o.Key2).ToArray();
        var value = new FieldEditActionContainer
        {
            Edits = new[]{new FieldEditAction(KeyNames.Snippet.LabelsToDelete, labelKeys)}
        };
        return new SyncQueueItem(key, ItemKind.Snippet, QueueOperation.FieldEdit, SyncChangeSerializer.SerializeChanges(value));
    }
    SyncQueueItem LabelItemToQueueable(string key)
    {
        var sidebarKeys = ServiceLocator.Resolve<LinkRepository>().GetLinks<Snippet, SidebarItem>().Where(o => o.Key1 == key).Select(o=>o.Key2).ToArray();
        var value = new FieldEditActionContainer
        {
            Edits = new[]{new FieldEditAction(KeyNames.Label.SnippetsToDelete, sidebarKeys)}
        };
        return new SyncQueueItem(key, ItemKind.Snippet, QueueOperation.FieldEdit, SyncChangeSerializer.SerializeChanges(value));
    }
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
    SyncQueueItem LicenseToQueueable(string item)
    {
        return ItemToQueueable(item, typeof(License));
    }
    SyncQueueItem HighlightToQueueable(string item)
    {
        return ItemToQueueable(item, typeof(Highlight));
    }
    SyncQueueItem LabelToQueueable(string item)
    {
        return ItemToQueueable(item, typeof(Label));
    }
    SyncQueueItem SidebarItemToQueueable(string item)
    {
        return ItemToQueueable(item, typeof(SidebarItem));
    }
    SyncQueueItem SnippetToQueueable(string item)
    {
        return ItemToQueueable(item, typeof(Snippet));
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
        return Unqueueable(item, typeof(License), item.Key);
    }
    SyncQueueItem HighlightToQueueable(Highlight item)
    {
        return Unqueueable(item, typeof(Highlight), item.Key);
    }
    SyncQueueItem LabelToQueueable(Label item)
    {
        return Unqueueable(item, typeof(Label), item.Key);
    }
    SyncQueueItem SidebarItemToQueueable(SidebarItem item)
    {
        return Unqueueable(item, typeof(SidebarItem), item.Key);
    }
    SyncQueueItem SnippetToQueueable(Snippet item)
    {
        return Unqueueable(item, typeof(Snippet), item.Key);
    }
}
