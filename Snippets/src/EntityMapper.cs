using Snippets.Storage.Entities.Models;
using Snippets.Sync.DataContracts;

/// <summary>
/// Entities to and from their sync contracts, field by field. Contract dates are Unix time.
/// </summary>
internal static class EntityMapper
{
	public static License ToModel(LicenseContract contract)
	{
		return new License { Key = contract.Key, Name = contract.Name, Text = contract.Text };
	}

	public static Highlight ToModel(HighlightContract contract)
	{
		return new Highlight
			{
				Key = contract.Key,
				Name = contract.Name,
				Config = contract.Config,
				IsDefault = contract.IsDefault,
				IsHidden = contract.IsHidden
			};
	}

	public static Label ToModel(LabelContract contract)
	{
		return new Label { Key = contract.Key, Name = contract.Name };
	}

	public static SidebarItem ToModel(SidebarItemContract contract)
	{
		return new SidebarItem
			{
				Key = contract.Key,
				ParentKey = contract.ParentKey,
				Index = contract.Index,
				Name = contract.Name,
				Type_Int = contract._Type,
				SmartGroupFilter = contract.SmartGroupFilter
			};
	}

	/// <summary>
	/// The snippet and the keys of the sidebar items and labels it is linked with (empty when the
	/// contract has none).
	/// </summary>
	public static Snippet ToModel(SnippetContract contract, out string[] sidebarKeys, out string[] labelKeys)
	{
		sidebarKeys = contract.GroupsKeys ?? new string[0];
		labelKeys = contract.LabelsKeys ?? new string[0];
		return new Snippet
			{
				Key = contract.Key,
				Name = contract.Name,
				Author = contract.Author,
				Comment = contract.Comment,
				SourceCode = contract.SourceCode,
				DateAdded = UnixTimeConverter.FromUnixTime(contract.DateAdded),
				DateModified = UnixTimeConverter.FromUnixTime(contract.DateModified),
				DateLastUsed = UnixTimeConverter.FromNullableUnixTime(contract.DateLastUsed),
				DateRemoved = UnixTimeConverter.FromNullableUnixTime(contract.DateRemoved),
				ExpanderTrigger = contract.ExpanderTrigger,
				ExpandExecOutput = contract.ExpandExecOutput,
				ExportFileName = contract.ExportFileName,
				IsLocked = contract.IsLocked,
				IsStarred = contract.IsStarred,
				RelatedUrl = contract.RelatedUrl,
				CopyWithLicense = contract.CopyWithLicense,
				HighlightKey = contract.HighlightKey,
				LicenseKey = contract.LicenseKey
			};
	}

	public static SnippetContract ToSyncModel(Snippet snippet, string[] sidebarKeys, string[] labelKeys)
	{
		return new SnippetContract
			{
				Key = snippet.Key,
				Name = snippet.Name,
				Author = snippet.Author,
				Comment = snippet.Comment,
				SourceCode = snippet.SourceCode,
				DateAdded = UnixTimeConverter.ToUnixTime(snippet.DateAdded_Utc),
				DateModified = UnixTimeConverter.ToUnixTime(snippet.DateModified_Utc),
				DateLastUsed = UnixTimeConverter.ToNullableUnixTime(snippet.DateLastUsed_Utc),
				DateRemoved = UnixTimeConverter.ToNullableUnixTime(snippet.DateRemoved_Utc),
				ExpanderTrigger = snippet.ExpanderTrigger,
				ExpandExecOutput = snippet.ExpandExecOutput,
				ExportFileName = snippet.ExportFileName,
				IsLocked = snippet.IsLocked,
				IsStarred = snippet.IsStarred,
				RelatedUrl = snippet.RelatedUrl,
				CopyWithLicense = snippet.CopyWithLicense,
				HighlightKey = snippet.HighlightKey,
				LicenseKey = snippet.LicenseKey,
				GroupsKeys = sidebarKeys,
				LabelsKeys = labelKeys
			};
	}

	public static SidebarItemContract ToSyncModel(SidebarItem item)
	{
		return new SidebarItemContract
			{
				Key = item.Key,
				ParentKey = item.ParentKey,
				Index = item.Index,
				Name = item.Name,
				_Type = item.Type_Int,
				SmartGroupFilter = item.SmartGroupFilter
			};
	}

	public static LabelContract ToSyncModel(Label label)
	{
		return new LabelContract { Key = label.Key, Name = label.Name };
	}

	/// <summary>
	/// Null: highlights are not created on the server (it has no such call and the queue worker
	/// uploads no new highlight), only their field edits are sent.
	/// </summary>
	public static HighlightContract ToSyncModel(Highlight highlight)
	{
		return null;
	}

	/// <summary>
	/// Null: licences come from the server and are not uploaded (no such call, and the queue
	/// worker uploads no licence).
	/// </summary>
	public static LicenseContract ToSyncModel(License license)
	{
		return null;
	}
}
