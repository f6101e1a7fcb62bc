using Snippets.Storage.Entities.Models;
using Snippets.Sync.DataContracts;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Provides methods to process and surface syncronization.
/// </summary>
internal sealed class EntitySyncHandler
{
    private readonly LinkRepository repository;

    private readonly EntityContext context;

    /// <summary>
    /// Constructs a new instance of the <see cref="EntitySyncHandler"/> with a specified <paramref name="context"/>.
    /// </summary>
    /// <param name="context"></param>
    public EntitySyncHandler(EntityContext context)
    {
        this.context = context;

        // Gets the repository used for lookups.
        this.repository = ServiceLocator.Resolve<LinkRepository>();
    }

    /// <summary>
    /// Creation is idempotent: a license whose key already exists locally is left untouched, so a
    /// replayed or duplicate change set never overwrites local data.
    /// </summary>
    public void CreateLicense(LicenseContract dto)
    {
        // Finds an object by key.
        var item = this.repository.Find<License>(dto.Key);

        // An object with these keys already exists.
        if (item != null)
        {
            Logger.Debug("\"License\" with key \"{0}\" already exists.", dto.Key);

            return;
        }

        // Translates contract to model.
        var model = EntityMapper.ToModel(dto);

        // Inserts the object to the client.
        this.context.Insert(model);
    }

    /// <summary>
    /// The change set carries only changed fields, so every property it omits stays at its contract
    /// default before the create.
    /// </summary>
    public void CreateLicenseFromChangeSet(ChangeSetContract changeSet)
    {
        // Constructs DTO with key.
        var dto = new LicenseContract()
        {
            Key = changeSet.ObjectKey
        };

        // Populates DTO with changes.
        DataContractMapper.ApplyValues(dto, changeSet.Changes);

        // Reuse and call above method.
        CreateLicense(dto);
    }

    /// <summary>
    /// Every field is written unconditionally, so a null or empty Name or Text in the contract
    /// overwrites the stored value.
    /// </summary>
    public void UpdateLicense(LicenseContract dto)
    {
        this.context.SetProperty<License>(dto.Key, "Name", dto.Name);

        this.context.SetProperty<License>(dto.Key, "Text", dto.Text);
    }

    /// <summary>
    /// An update for a key that is missing locally is logged and dropped; it is never turned into a
    /// create.
    /// </summary>
    public void UpdateLicenseFromChangeSet(ChangeSetContract changeSet)
    {
        // Gets key from change set.
        var key = changeSet.ObjectKey;

        // Gets local model.
        var item = this.repository.Find<License>(key);

        // Local model with the specified key does not exist.
        if (item == null)
        {
            Logger.Debug("\"License\" with key \"{0}\" does not exist.", key);

            return;
        }

        // Execute changes for local model.
        DataContractMapper.ApplyValuesToEntity<License>(this.context, typeof(LicenseContract), key, changeSet.Changes);
    }

    /// <summary>
    /// Snippets pointing at this license are detached first, so no snippet keeps a LicenseKey
    /// naming a removed row.
    /// </summary>
    public void DeleteLicense(string key)
    {
        // Finds an object by key in the client.
        var item = this.repository.Find<License>(key);

        // Gets object doesn't exist.
        if (item == null)
        {
            Logger.Debug("\"License\" with key \"{0}\" doesn't exist.", key);

            return;
        }

        // Finds objects that contain referecnes to the license with the above key.
        foreach (var snippet in this.repository.GetAll<Snippet>().Where(x => x.LicenseKey == key))
        {
            // Sets the license reference to null.
            this.context.SetProperty<Snippet>(snippet.Key, "LicenseKey", null);
        }

        // Removes the object.
        this.context.Remove<License>(key);
    }

    public void CreateHighlight(HighlightContract dto)
    {
        // Finds object by key.
        var item = this.repository.Find<Highlight>(dto.Key);

        // An object with these keys already exists.
        if (item != null)
        {
            Logger.Debug("\"Highlight\" with key \"{0}\" already exists.", dto.Key);

            return;
        }

        // Translates the contract to model.
        var model = EntityMapper.ToModel(dto);

        // Inserts the object to the client.
        this.context.Insert(model);
    }

    public void CreateHighlightFromChangeSet(ChangeSetContract changeSet)
    {
        // Constructs DTO with key.
        var dto = new HighlightContract()
        {
            Key = changeSet.ObjectKey
        };

        // Populate DTO with changes.
        DataContractMapper.ApplyValues(dto, changeSet.Changes);

        // Reuse and call above method.
        this.CreateHighlight(dto);
    }

    public void UpdateHighlight(HighlightContract dto)
    {
        this.context.SetProperty<Highlight>(dto.Key, "Name", dto.Name);

        this.context.SetProperty<Highlight>(dto.Key, "Config", dto.Config);

        this.context.SetProperty<Highlight>(dto.Key, "IsDefault", dto.IsDefault);

        this.context.SetProperty<Highlight>(dto.Key, "IsHidden", dto.IsHidden);
    }

    /// <summary>
    /// Passing a null contract means only the change-set branch of ApplyHighlight can run.
    /// </summary>
    public void ApplyHighlightChangeSet(ChangeSetContract changeSet)
    {
        this.ApplyHighlight(changeSet.ObjectKey, null, changeSet);
    }

    /// <summary>
    /// When both a contract and a change set are given, the change set wins and the contract is
    /// ignored.
    /// </summary>
    private void ApplyHighlight(string key, HighlightContract dto, ChangeSetContract changeSet)
    {
        // Gets the local object by key.
        var item = this.repository.Find<Highlight>(key);

        // Object should always exist when applying.
        if (item == null)
        {
            Logger.Debug("\"Highlight\" with key \"{0}\" does not exist.", key);

            return;
        }

        if (changeSet != null)
        {
            // Execute changes for local model.
            DataContractMapper.ApplyValuesToEntity<Highlight>(this.context, typeof(HighlightContract), key, changeSet.Changes);

            return;
        }
        else if (dto != null)
        {
            // Translate to model.
            var highlight = EntityMapper.ToModel(dto);

            // Insert
            this.context.Insert(highlight);
        }
    }

    /// <summary>
    /// Snippets that used this highlight are repointed before it is removed, so none is left
    /// holding the removed key.
    /// </summary>
    public void DeleteHighlight(string key)
    {
        // Finds an object by key in the client.
        var item = this.repository.Find<Highlight>(key);

        // Gets an object doesn't exist.
        if (item == null)
        {
            Logger.Debug("\"Highlight\" with key \"{0}\" doesn't exist.", key);

            return;
        }

        // The snippets move to the default highlight, or to another one when the default is removed.
        var fallback = this.repository.GetAll<Highlight>().First(x => item.IsDefault ? x.Key != key : x.IsDefault);

        // Search for snippets with highlight keys equal to the above object.
        foreach (var snippet in this.repository.GetAll<Snippet>().Where(x => x.HighlightKey == key))
        {
            // Sets the snippets highlight to the fallback.
            this.context.SetProperty<Snippet>(snippet.Key, "HighlightKey", fallback.Key);
        }

        // Removes the object.
        this.context.Remove<Highlight>(key);
    }

    /// <summary>
    /// A label that already exists locally is kept as it is; a duplicate create only logs.
    /// </summary>
    public void CreateLabel(LabelContract dto)
    {
        var item = this.repository.Find<Label>(dto.Key);

        if (item != null)
        {
            Logger.Debug("\"Label\" with key \"{0}\" already exists.", dto.Key);

            return;
        }

        // Populate
        var model = EntityMapper.ToModel(dto);

        // Insert
        this.context.Insert(model);
    }

    public void CreateLabelFromChangeSet(ChangeSetContract changeSet)
    {
        var dto = new LabelContract()
        {
            Key = changeSet.ObjectKey
        };

        // Populate
        DataContractMapper.ApplyValues(dto, changeSet.Changes);

        // Call the above method.
        this.CreateLabel(dto);
    }

    public void UpdateLabelFromChangeSet(ChangeSetContract changeSet)
    {
        // The key of the file.
        var key = changeSet.ObjectKey;

        // Get the local object first.
        var item = this.repository.Find<Label>(key);

        // Object should always exist when applying.
        if (item == null)
        {
            Logger.Debug("\"Label\" with key \"{0}\" does not exist.", key);

            return;
        }

        DataContractMapper.ApplyValuesToEntity<Label>(this.context, typeof(LabelContract), key, changeSet.Changes);
    }

    /// <summary>
    /// Snippet-label links are removed before the label itself, so no link row is left pointing at
    /// a missing label.
    /// </summary>
    public void DeleteLabel(string key)
    {
        // Get the local object first.
        var item = this.repository.Find<Label>(key);

        // The object does not exist.
        if (item == null)
        {
            Logger.Debug("\"Label\" with key \"{0}\" does not exist.", key);

            return;
        }

        // Mark snippets that contains this label
        foreach (var link in this.repository.GetLinks<Snippet, Label>().Where(x => x.Key2 == key))
        {
            // Removes the link between the snippet and the label.
            this.context.UnlinkWith<Snippet, Label>(link.Key1, link.Key2);
        }

        // Removes local object.
        this.context.Remove<Label>(key);
    }

    /// <summary>
    /// A new child expands its parent in the sidebar; this runs before the insert, and a ParentKey
    /// naming no local item is still passed to Set.
    /// </summary>
    public void CreateSidebarItem(SidebarItemContract dto)
    {
        var item = this.repository.Find<SidebarItem>(dto.Key);

        if (item != null)
        {
            Logger.Debug("\"SidebarItemContract\" with key \"{0}\" already exists.", dto.Key);

            return;
        }

        // Mark parent as expanded.
        if (dto.ParentKey != null)
            this.context.SetProperty<SidebarItem>(dto.ParentKey, "IsExpanded", true);

        // Populate
        var model = EntityMapper.ToModel(dto);

        // Insert
        this.context.Insert(model);
    }

    public void CreateSidebarItemFromChangeSet(ChangeSetContract changeSet)
    {
        var dto = new SidebarItemContract()
        {
            Key = changeSet.ObjectKey
        };

        // Populate
        DataContractMapper.ApplyValues(dto, changeSet.Changes);

        // Call the above method.
        this.CreateSidebarItem(dto);
    }

    /// <summary>
    /// Only the fields present in the change set are written; all others keep their local values.
    /// </summary>
    public void UpdateSidebarItemFromChangeSet(ChangeSetContract changeSet)
    {
        // The key of the file.
        var key = changeSet.ObjectKey;

        // Get the local object first.
        var item = this.repository.Find<SidebarItem>(key);

        // Object should always exit when applying!
        if (item == null)
        {
            Logger.Debug("\"SidebarItemContract\" with key \"{0}\" does not exist.", key);

            return;
        }

        // Execute changes for local model.
        DataContractMapper.ApplyValuesToEntity<SidebarItem>(this.context, typeof(SidebarItemContract), key, changeSet.Changes);
    }

    /// <summary>
    /// Group items own snippet links, while Root items own child items; the type decides which
    /// references are cleared first.
    /// </summary>
    public void DeleteSidebarItem(string key)
    {
        // Get the local object first.
        var item = this.repository.Find<SidebarItem>(key);

        // The object doesn't exists.
        if (item == null)
        {
            Logger.Debug("\"SidebarItemContract\" with key \"{0}\" does not exist.", key);

            return;
        }

        if (item.Type == SidebarItemTypeEnum.Group)
        {
            // Mark snippets that contains this sidebar item.
            foreach (var link in this.repository.GetLinks<Snippet, SidebarItem>().Where(x => x.Key2 == key))
            {
                // Removes the link between the snippet and this sidebar item.
                this.context.UnlinkWith<Snippet, SidebarItem>(link.Key1, link.Key2);
            }
        }

        // Children of a removed root get a null ParentKey and become top-level rather than being
        // deleted.
        if (item.Type == SidebarItemTypeEnum.Root)
        {
            // Search for children.
            foreach (var child in this.repository.GetAll<SidebarItem>().Where(x => x.ParentKey == key))
            {
                // Clears the parent key of the child sidebar items.
                this.context.SetProperty<SidebarItem>(child.Key, "ParentKey", null);
            }
        }

        // Removes the sidebar item.
        this.context.Remove<SidebarItem>(key);
    }

    /// <summary>
    /// Links are added only after the insert, so each one refers to a snippet row that already
    /// exists.
    /// </summary>
    public void CreateSnippet(SnippetContract dto)
    {
        var item = this.repository.Find<Snippet>(dto.Key);

        if (item != null)
        {
            Logger.Debug("\"Snippet\" with key \"{0}\" already exists", dto.Key);

            return;
        }

        // Filled by the mapper with the sidebar item and label keys taken from the contract.
        string[] sidebarLinks;
        string[] labelLinks;

        // Populate
        var model = EntityMapper.ToModel(dto, out sidebarLinks, out labelLinks);

        // Insert
        this.context.Insert(model);

        foreach (var sidebarLink in sidebarLinks)
        {
            // Add a link between this snippet and a set of sidebar items.
            this.context.LinkWith<Snippet, SidebarItem>(model.Key, sidebarLink);
        }

        foreach (var labelLink in labelLinks)
        {
            // Add a link between this snippets and a set of labels.
            this.context.LinkWith<Snippet, Label>(model.Key, labelLink);
        }
    }

    public void CreateSnippetFromChangeSet(ChangeSetContract changeSet)
    {
        var dto = new SnippetContract()
        {
            Key = changeSet.ObjectKey
        };

        // Populate DTO with changes.
        DataContractMapper.ApplyValues(dto, changeSet.Changes);

        // Reuse and call above method.
        this.CreateSnippet(dto);
    }

    public void UpdateSnippetFromChangeSet(ChangeSetContract changeSet)
    {
        // The key of the file.
        var key = changeSet.ObjectKey;

        // Get the local object first.
        var item = this.repository.Find<Snippet>(key);

        // Object should always exit when applying!
        if (item == null)
        {
            Logger.Debug("\"Snippet\" with key \"{0}\" does not exist.", key);

            return;
        }

        // Execute changes for local model.
        DataContractMapper.ApplyValuesToEntity<Snippet>(this.context, typeof(SnippetContract), key, changeSet.Changes);
    }

    /// <summary>
    /// Links from this snippet to labels and sidebar items are not removed here.
    /// </summary>
    public void DeleteSnippet(string key)
    {
        // Get the local object first.
        var item = this.repository.Find<Snippet>(key);

        // The object does not exist.
        if (item == null)
        {
            Logger.Debug("\"Snippet\" with key \"{0}\" does not exist.", key);

            return;
        }

        // Removes the local object.
        this.context.Remove<Snippet>(key);
    }
}
