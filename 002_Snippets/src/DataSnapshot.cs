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

	private readonly List<NameValuePair> _attachments = new List<NameValuePair>();
	private readonly List<NameValuePair> _bookmarks = new List<NameValuePair>();
	private readonly List<NameValuePair> _notes = new List<NameValuePair>();
	private readonly List<NameValuePair> _comments = new List<NameValuePair>();
	private readonly List<NameValuePair> _tags = new List<NameValuePair>();

	private readonly List<string> _keywords = new List<string>();
	private readonly List<string> _aliases = new List<string>();
	private readonly List<string> _categories = new List<string>();
	private readonly List<string> _languages = new List<string>();
	private readonly List<string> _names = new List<string>();

	private readonly List<Link> _childLinks = new List<Link>();
	private readonly List<Link> _siblingLinks = new List<Link>();
	private readonly List<Link> _relatedLinks = new List<Link>();
	private readonly List<Link> _parentLinks = new List<Link>();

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
	public List<NameValuePair> Attachments() { return _attachments; }
	/// <summary>Field edits of sidebar items.</summary>
	public List<NameValuePair> Bookmarks() { return _bookmarks; }
	/// <summary>Field edits of labels.</summary>
	public List<NameValuePair> Notes() { return _notes; }
	/// <summary>Field edits of highlights.</summary>
	public List<NameValuePair> Comments() { return _comments; }
	/// <summary>Field edits of licences.</summary>
	public List<NameValuePair> Tags() { return _tags; }

	/// <summary>Keys of removed snippets.</summary>
	public List<string> Keywords() { return _keywords; }
	/// <summary>Keys of removed sidebar items.</summary>
	public List<string> Aliases() { return _aliases; }
	/// <summary>Keys of removed labels.</summary>
	public List<string> Categories() { return _categories; }
	/// <summary>Keys of removed highlights.</summary>
	public List<string> Languages() { return _languages; }
	/// <summary>Keys of removed licences.</summary>
	public List<string> Names() { return _names; }

	/// <summary>Added links between snippets and sidebar items.</summary>
	public List<Link> ChildLinks() { return _childLinks; }
	/// <summary>Removed links between snippets and sidebar items.</summary>
	public List<Link> SiblingLinks() { return _siblingLinks; }
	/// <summary>Added links between snippets and labels.</summary>
	public List<Link> RelatedLinks() { return _relatedLinks; }
	/// <summary>Removed links between snippets and labels.</summary>
	public List<Link> ParentLinks() { return _parentLinks; }
}
