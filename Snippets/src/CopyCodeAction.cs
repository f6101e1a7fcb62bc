using System;
using Snippets.UI.ViewModels;

/// <summary>
/// Copies the selected snippet's code to the clipboard.
/// </summary>
internal sealed class CopyCodeAction : MainWindowCommandBase
{
	public CopyCodeAction(MainWindowViewModel viewModel) : base(viewModel)
	{
	}

	public override bool CanExecute(object parameter)
	{
		return AppShell.SelectedSnippet != null;
	}

	/// <summary>
	/// The code is copied as it is; when the snippet is set to be copied with its license, the
	/// license text comes first, on lines of its own.
	/// </summary>
	public override void Execute(object parameter)
	{
		var snippet = AppShell.SelectedSnippet;
		if (snippet == null)
			return;

		var text = snippet.SourceCode ?? string.Empty;
		var license = snippet.CopyWithLicense ? snippet.License.Text : null;
		if (!string.IsNullOrEmpty(license))
			text = license + Environment.NewLine + Environment.NewLine + text;

		ClipboardHelper.SetClipboardText(text);
	}
}
