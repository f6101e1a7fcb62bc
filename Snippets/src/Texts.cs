/// <summary>
/// Fixed texts of the program: the snippet template syntax and menu and dialog texts.
/// </summary>
internal static class Texts
{
	#region Template syntax

	/// <summary>
	/// Opens a placeholder, as in <c>${name:default value}</c>.
	/// </summary>
	public const string OpenFormattingCommandSyntax = "${";

	/// <summary>
	/// Closes a placeholder.
	/// </summary>
	public const string CloseFormattingCommandSyntax = "}";

	/// <summary>
	/// Separates a placeholder's name from its default value.
	/// </summary>
	public const string FormattingCommandInnerCharSeparator = ":";

	/// <summary>
	/// Format of the composite-format item that stands for the n-th placeholder (gives "{n}").
	/// </summary>
	public const string FormattingCommandArgumentString = "{{{0}}}";

	/// <summary>
	/// A literal opening brace as a composite format string writes it.
	/// </summary>
	public const string DisabledOpenBraceSyntax = "{{";

	/// <summary>
	/// A literal opening brace in template text.
	/// </summary>
	public const string OpenBraceSyntax = "{";

	/// <summary>
	/// A literal closing brace as a composite format string writes it.
	/// </summary>
	public const string DisabledCloseFormattingCommandSyntax = "}}";

	#endregion

	#region Sidebar menus

	public const string CreateNewGroupItemHeader = "New Group";
	public const string CreateNewFolderItemHeader = "New Folder";
	public const string RenameItemHeader = "Rename";
	public const string DeleteItemHeader = "Delete";
	public const string IxmetroHighlighterHideButtonDeleted = "Hide";

	#endregion

	#region Dialogs

	public const string AddInSyncSuccessDialogTitle = "Synchronization";
	/// <summary>
	/// {0} is the add-in's name.
	/// </summary>
	public const string AddInSyncSuccessDialogText = "{0} was synchronized.";

	#endregion
}
