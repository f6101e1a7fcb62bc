using System.Collections.Generic;
using Snippets.Storage.Entities.Models;

/// <summary>
/// What one commit really changed (filled by EntityCache.Apply), handed to every subscriber of
/// every StorageUpdater. Field edits are pairs of entity key (name), property name (value) and
/// new value (data); links have the snippet key as Key1.
/// </summary>
internal sealed class DataSnapshot
{
	private readonly List<Snippet> _snippets = new List<Snippet>();
	private readonly List<SidebarItem> _sidebarItems = new List<SidebarItem>();
	private readonly List<Label> _labels = new List<Label>();
	private readonly List<Highlight> _highlights = new List<Highlight>();
	private readonly List<License> _licenses = new List<License>();

	private readonly List<NameValuePair> _updateSnippets = new List<NameValuePair>();
	private readonly List<NameValuePair> _updateSidebarItems = new List<NameValuePair>();
	private readonly List<NameValuePair> _updateLabels = new List<NameValuePair>();
	private readonly List<NameValuePair> _updateHighlights = new List<NameValuePair>();
	private readonly List<NameValuePair> _updateLicenses = new List<NameValuePair>();

	private readonly List<string> _removedSnippets = new List<string>();
	private readonly List<string> _removedSidebarItems = new List<string>();
	private readonly List<string> _removedLabels = new List<string>();
	private readonly List<string> _removedHighlights = new List<string>();
	private readonly List<string> _removedLicenses = new List<string>();

	private readonly List<Link> _addedLinksBetweenSnippetsAndSidebarItems = new List<Link>();
	private readonly List<Link> _removedLinksBetweenSnippetsAndSidebarItems = new List<Link>();
	private readonly List<Link> _addedLinksBetweenSnippetsAndLabels = new List<Link>();
	private readonly List<Link> _removedLinksBetweenSnippetsAndLabels = new List<Link>();

	/// <summary>Added snippets.</summary>
	public List<Snippet> Snippets() { return _snippets; }
	/// <summary>Added sidebar items.</summary>
	public List<SidebarItem> SidebarItems() { return _sidebarItems; }
	/// <summary>Added labels.</summary>
	public List<Label> Labels() { return _labels; }
	/// <summary>Added highlights.</summary>
	public List<Highlight> Highlights() { return _highlights; }
	/// <summary>Added licences.</summary>
	public List<License> Licenses() { return _licenses; }

	/// <summary>Field edits of snippets.</summary>
	public List<NameValuePair> UpdateSnippets() { return _updateSnippets; }
	/// <summary>Field edits of sidebar items.</summary>
	public List<NameValuePair> UpdateSidebarItems() { return _updateSidebarItems; }
	/// <summary>Field edits of labels.</summary>
	public List<NameValuePair> UpdateLabels() { return _updateLabels; }
	/// <summary>Field edits of highlights.</summary>
	public List<NameValuePair> UpdateHighlights() { return _updateHighlights; }
	/// <summary>Field edits of licences.</summary>
	public List<NameValuePair> UpdateLicenses() { return _updateLicenses; }

	/// <summary>Keys of removed snippets.</summary>
	public List<string> RemovedSnippets() { return _removedSnippets; }
	/// <summary>Keys of removed sidebar items.</summary>
	public List<string> RemovedSidebarItems() { return _removedSidebarItems; }
	/// <summary>Keys of removed labels.</summary>
	public List<string> RemovedLabels() { return _removedLabels; }
	/// <summary>Keys of removed highlights.</summary>
	public List<string> RemovedHighlights() { return _removedHighlights; }
	/// <summary>Keys of removed licences.</summary>
	public List<string> RemovedLicenses() { return _removedLicenses; }

	/// <summary>Added links between snippets and sidebar items.</summary>
	public List<Link> AddedLinksBetweenSnippetsAndSidebarItems() { return _addedLinksBetweenSnippetsAndSidebarItems; }
	/// <summary>Removed links between snippets and sidebar items.</summary>
	public List<Link> RemovedLinksBetweenSnippetsAndSidebarItems() { return _removedLinksBetweenSnippetsAndSidebarItems; }
	/// <summary>Added links between snippets and labels.</summary>
	public List<Link> AddedLinksBetweenSnippetsAndLabels() { return _addedLinksBetweenSnippetsAndLabels; }
	/// <summary>Removed links between snippets and labels.</summary>
	public List<Link> RemovedLinksBetweenSnippetsAndLabels() { return _removedLinksBetweenSnippetsAndLabels; }
}
