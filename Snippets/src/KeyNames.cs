/// <summary>
/// Names shared by the sync client's requests and queue entries.
/// </summary>
internal static class KeyNames
{
    /// <summary>
    /// Parameter names of the token and its secret in the sign-in replies; the token name is
    /// also signed into every data call.
    /// </summary>
    internal static class Authenticated
    {
        public const string RequestTokenKey = "oauth_token";
        public const string TokenSecretKey = "oauth_token_secret";
    }

    /// <summary>
    /// SnippetContract property a snippet's label keys are edited under.
    /// </summary>
    internal static class Snippet
    {
        public const string LabelsKeys = "LabelsKeys";
    }

    /// <summary>
    /// SnippetContract property a snippet's group (sidebar item) keys are edited under.
    /// </summary>
    internal static class Label
    {
        public const string GroupsKeys = "GroupsKeys";
    }
}
