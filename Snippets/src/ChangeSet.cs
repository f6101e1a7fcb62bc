using System.Collections.Generic;
using Snippets.Storage.Entities.Models;

/// <summary>
/// The changes of one unit of work (EntityContext), as EntityCache.Apply reads them: added
/// entities, field edits (name = entity key, value = property name, data = new value), removed
/// keys, and added and removed links (Key1 = snippet key).
/// </summary>
internal sealed class ChangeSet
{
	private readonly List<Snippet> _addedSnippets = new List<Snippet>();
	private readonly List<SidebarItem> _addedSidebarItems = new List<SidebarItem>();
	private readonly List<Label> _addedLabels = new List<Label>();
	private readonly List<Highlight> _addedHighlights = new List<Highlight>();
	private readonly List<License> _addedLicenses = new List<License>();

	/// <summary>
	/// One entry per field edit, so one key may appear several times; LinkStore collapses those
	/// into one whole-row update per key.
	/// </summary>
	private readonly List<NameValuePair> _updateSnippets = new List<NameValuePair>();
	private readonly List<NameValuePair> _updateSidebarItems = new List<NameValuePair>();
	private readonly List<NameValuePair> _updateLabels = new List<NameValuePair>();
	private readonly List<NameValuePair> _updateHighlights = new List<NameValuePair>();
	private readonly List<NameValuePair> _updateLicenses = new List<NameValuePair>();

	/// <summary>
	/// Only keys are kept for removals; the entities themselves are gone from the cache once
	/// applied.
	/// </summary>
	private readonly List<string> _removedSnippets = new List<string>();
	private readonly List<string> _removedSidebarItems = new List<string>();
	private readonly List<string> _removedLabels = new List<string>();
	private readonly List<string> _removedHighlights = new List<string>();
	private readonly List<string> _removedLicenses = new List<string>();

	/// <summary>
	/// Key1 holds the snippet key and Key2 the sidebar item key, the same aliases LinkStore reads
	/// from the link tables.
	/// </summary>
	private readonly List<Link> _addedLinksBetweenSnippetsAndSidebarItems = new List<Link>();
	private readonly List<Link> _removedLinksBetweenSnippetsAndSidebarItems = new List<Link>();
	/// <summary>
	/// Key2 holds the label key.
	/// </summary>
	private readonly List<Link> _addedLinksBetweenSnippetsAndLabels = new List<Link>();
	private readonly List<Link> _removedLinksBetweenSnippetsAndLabels = new List<Link>();

	/// <summary>
	/// These return the live lists, not copies; callers fill the change set through them before it
	/// is applied.
	/// </summary>
	public List<Snippet> AddedSnippets() { return _addedSnippets; }
	public List<SidebarItem> AddedSidebarItems() { return _addedSidebarItems; }
	public List<Label> AddedLabels() { return _addedLabels; }
	public List<Highlight> AddedHighlights() { return _addedHighlights; }
	public List<License> AddedLicenses() { return _addedLicenses; }

	public List<NameValuePair> UpdateSnippets() { return _updateSnippets; }
	public List<NameValuePair> UpdateSidebarItems() { return _updateSidebarItems; }
	public List<NameValuePair> UpdateLabels() { return _updateLabels; }
	public List<NameValuePair> UpdateHighlights() { return _updateHighlights; }
	public List<NameValuePair> UpdateLicenses() { return _updateLicenses; }

	public List<string> RemovedSnippets() { return _removedSnippets; }
	public List<string> RemovedSidebarItems() { return _removedSidebarItems; }
	public List<string> RemovedLabels() { return _removedLabels; }
	public List<string> RemovedHighlights() { return _removedHighlights; }
	public List<string> RemovedLicenses() { return _removedLicenses; }

	public List<Link> AddedLinksBetweenSnippetsAndSidebarItems() { return _addedLinksBetweenSnippetsAndSidebarItems; }
	public List<Link> RemovedLinksBetweenSnippetsAndSidebarItems() { return _removedLinksBetweenSnippetsAndSidebarItems; }
	public List<Link> AddedLinksBetweenSnippetsAndLabels() { return _addedLinksBetweenSnippetsAndLabels; }
	public List<Link> RemovedLinksBetweenSnippetsAndLabels() { return _removedLinksBetweenSnippetsAndLabels; }
}
