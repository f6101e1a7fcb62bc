/*
 * Declares the calls a sync client makes to the sync service: the two-step token exchange for
 * sign-in, the user's details, change-set downloads, and reads and writes for each entity type.
 * Writes take the time of the change. Labels, snippets and sidebar items can be posted,
 * field-edited and deleted, highlights can only be field-edited, and licences can only be read.
 */
using System;
using System.Collections.Generic;
using Snippets.Sync.DataContracts;
using Snippets.Sync.HttpRequests;
using Snippets.Sync.SyncQueueSerialization;

/// <summary>
/// The sync service's API as SyncApiClient speaks it: sign-in tokens, the user's details, the
/// library's objects and the change sets to download.
/// </summary>
internal interface ISyncApi
{
    void SetRequestFactory(RequestFactory factory);

    OAuthToken GetRequestToken(Uri serverUri);

    /// <summary>
    /// Takes the request token from GetRequestToken and the verifier given after the user
    /// authorizes it.
    /// </summary>
    OAuthToken GetAccessToken(Uri serverUri, OAuthToken requestToken, string verifier);

    UserInfoContract GetUserInfo();

    /// <summary>
    /// The same as GetUserInfo.
    /// </summary>
    UserInfoContract __n2a9b20f8c4ca7624a82108ef();

    /// <summary>
    /// Both fromNumber and the returned delay are nullable.
    /// </summary>
    List<ChangeSetContract> GetChangeSets(int? fromNumber, out TimeSpan? delay);

    List<LabelContract> GetLabels();

    LabelContract GetLabel(string id);

    void PostLabel(LabelContract label, DateTime changeTime);

    void PostLabelFieldEdit(string id, FieldEditActionContainer edits, DateTime changeTime);

    void DeleteLabel(string id, DateTime changeTime);

    /// <summary>
    /// Licences are read-only here: there is no post, field-edit or delete call for them.
    /// </summary>
    List<LicenseContract> GetLicenses();

    LicenseContract GetLicense(string id);

    List<SnippetContract> GetSnippets();

    SnippetContract GetSnippet(string id);

    void PostSnippet(SnippetContract snippet, DateTime changeTime);

    void PostSnippetFieldEdit(string id, FieldEditActionContainer edits, DateTime changeTime);

    void DeleteSnippet(string id, DateTime changeTime);

    List<SidebarItemContract> GetSidebarItems();

    SidebarItemContract GetSidebarItem(string id);

    void PostSidebarItem(SidebarItemContract item, DateTime changeTime);

    void PostSidebarItemFieldEdit(string id, FieldEditActionContainer edits, DateTime changeTime);

    void DeleteSidebarItem(string id, DateTime changeTime);

    List<HighlightContract> GetHighlights();

    HighlightContract GetHighlight(string id);

    /// <summary>
    /// Highlights have no post or delete call, so only their field edits are sent.
    /// </summary>
    void PostHighlightFieldEdit(string id, FieldEditActionContainer edits, DateTime changeTime);
}
