using System;
using System.Collections.Generic;
using Snippets.Database.Demo;

/// <summary>
/// Handles install of demo projects to user database
/// </summary>
internal sealed class DemoDataImporter
{
	private readonly EmbeddedResources _resources;
	private readonly StorageUpdater _database;

	/// <summary>
	/// CTOR
	/// </summary>
	/// <param name="resources">Related-assembly resources</param>
	/// <param name="database">Working database instance</param>
	public DemoDataImporter(EmbeddedResources resources, StorageUpdater database)
	{
		_resources = resources;
		_database = database;
	}

	/// <summary>
	/// Installs demo database on existing database
	/// </summary>
	public void Import()
	{
		// A missing resource gives a null stream, which is reported as an installation failure.
		using (var stream = _resources.GetResourceStream("Snippets.Database.Demo.DemoDatabase.json"))
		{
			if (stream == null)
				throw new InstallationException("DemoGeneration.Generate: cannot find demo xml in project resources");

			var model = JsonHelper.DeserializeJsonStream<DemoDatabase>(stream);
			// Everything is collected in one merge unit and written in a single merge at the end.
			var unit = _database.BeginTransaction();

			var dictionaryLabels = new Dictionary<string, Snippets.Storage.Entities.Models.Label>();
			var dictionarySidebarItems = new Dictionary<string, Snippets.Storage.Entities.Models.SidebarItem>();

			// Labels and sidebar items are created before snippets, because snippets look them up
			// in these dictionaries by name.
			foreach (var label in model.Labels)
				CreateLabel(label, dictionaryLabels, unit);

			foreach (var sidebarItem in model.SidebarItems)
				CreateSidebarItem(sidebarItem, dictionarySidebarItems, unit);

			foreach (var snippet in model.Snippets)
				CreateSnippet(snippet, dictionaryLabels, dictionarySidebarItems, unit);

			unit.Commit();
		}
	}

	/// <summary>
	/// Check existance of demo snippet by it's name and creates it using all needed information such as label list, group list, highlight
	/// </summary>
	/// <param name="snippet">Demo snippet</param>
	/// <param name="labels">Enumeration of demo labels</param>
	/// <param name="sidebarItems">Enumeration of sidebar items</param>
	/// <param name="unit">Merge unit</param>
	private static void CreateSnippet(Snippet snippet, Dictionary<string, Snippets.Storage.Entities.Models.Label> labels,
	                                  Dictionary<string, Snippets.Storage.Entities.Models.SidebarItem> sidebarItems,
	                                  EntityContext unit)
	{
		// A snippet is skipped if one with the same name already exists, so running the import
		// again adds no duplicates.
		var mSnippet = ServiceLocator.Resolve<LinkRepository>().GetDefaultByName<Snippets.Storage.Entities.Models.Snippet>(snippet.Name);
		if (mSnippet == null)
		{
			string highlightKey = null;
			if (!string.IsNullOrEmpty(snippet.Highlight))
			{
				// This throws if the named highlight does not exist, because the lookup result is
				// used without a null check.
				highlightKey = ServiceLocator.Resolve<LinkRepository>().GetDefaultByName<Snippets.Storage.Entities.Models.Highlight>(snippet.Highlight).Key;
			}
			mSnippet = EntityFactory.CreateSnippet(highlightKey);
			mSnippet.Name = snippet.Name;
			mSnippet.SourceCode = snippet.Code;
			mSnippet.Comment = snippet.Comment;
			mSnippet.RelatedUrl = snippet.RelatedUrl;
			mSnippet.ExpanderTrigger = snippet.ExpanderTrigger;

			if (snippet.Labels != null)
			{
				foreach (var label in snippet.Labels)
				{
					// The dictionary holds every demo label, found or created in this run.
					var lKey = labels[label].Key;
					unit.LinkWith<Snippets.Storage.Entities.Models.Snippet, Snippets.Storage.Entities.Models.Label>(mSnippet.Key, lKey);
				}
			}

			if (snippet.Groups != null)
			{
				foreach (var group in snippet.Groups)
				{
					// The same applies to groups.
					var gKey = sidebarItems[group].Key;
					unit.LinkWith<Snippets.Storage.Entities.Models.Snippet, Snippets.Storage.Entities.Models.SidebarItem>(mSnippet.Key, gKey);
				}
			}

			unit.Insert(mSnippet);
		}
	}

	/// <summary>
	/// Check existance of demo label by it's name and creates it using basic information such as name
	/// </summary>
	/// <param name="label">Demo label name</param>
	/// <param name="dictionary">Existing labels dictionary</param>
	/// <param name="unit">Merge unit</param>
	private static void CreateLabel(string label, Dictionary<string, Snippets.Storage.Entities.Models.Label> dictionary, EntityContext unit)
	{
		var mLabel = ServiceLocator.Resolve<LinkRepository>().GetDefaultByName<Snippets.Storage.Entities.Models.Label>(label);
		if (mLabel == null)
		{
			mLabel = EntityFactory.CreateLabel();
			mLabel.Name = label;
			unit.Insert(mLabel);
		}
		dictionary.Add(mLabel.Name, mLabel);
	}

	/// <summary>
	/// Check existance of demo sidebar item by it's name and creates it
	/// </summary>
	/// <param name="sidebarItem">Sidebar item</param>
	/// <param name="dictionary">Existing sidebar items dictionary</param>
	/// <param name="unit">Merge unit</param>
	private static void CreateSidebarItem(SidebarItem sidebarItem, Dictionary<string, Snippets.Storage.Entities.Models.SidebarItem> dictionary, EntityContext unit)
	{
		var mGroup = ServiceLocator.Resolve<LinkRepository>().GetDefaultByName<Snippets.Storage.Entities.Models.SidebarItem>(sidebarItem.Name);
		if (mGroup == null)
		{
			mGroup = EntityFactory.CreateSidebarItem();
			mGroup.Name = sidebarItem.Name;
			mGroup.Index = sidebarItem.Index;
			mGroup.Type = (Snippets.Storage.Entities.Models.SidebarItemTypeEnum) sidebarItem.ItemType;
			mGroup.IsExpanded = true;

			// A parent can be linked only if it was found or created earlier in this run, so parents
			// must come before their children in the demo data.
			if (!string.IsNullOrEmpty(sidebarItem.Parent) && dictionary.ContainsKey(sidebarItem.Parent))
			{
				mGroup.ParentKey = dictionary[sidebarItem.Parent].Key;
			}

			unit.Insert(mGroup);
		}
		dictionary.Add(mGroup.Name, mGroup);
	}
}
