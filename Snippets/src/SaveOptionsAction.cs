/*
 * Copies the preferences window's view model into the settings store one property at a time. It
 * then writes each highlight's hidden and default flags in one storage transaction, committed once
 * at the end. Settings go to the store resolved when the command runs, and highlight flags go
 * through the updater passed to the constructor.
 */
using System.Linq;
using Snippets.Storage.Entities.Models;
using Snippets.UI.ViewModels;

/// <summary>
/// Stores what the preferences window edited: every setting it shows, and the visibility and
/// default flag of each highlight through one unit of work.
/// </summary>
internal sealed class SaveOptionsAction : CommandBase
{
	private readonly PreferencesWindowViewModel _viewModel;
	private readonly StorageUpdater _storageUpdater;

	public SaveOptionsAction(PreferencesWindowViewModel viewModel, StorageUpdater storageUpdater)
	{
		_viewModel = viewModel;
		_storageUpdater = storageUpdater;
	}

	public override bool CanExecute(object parameter)
	{
		return true;
	}

	public override void Execute(object parameter)
	{
		var settings = ServiceLocator.Resolve<SettingsStore>();
		settings.SyncIsEnabled = _viewModel.SyncEnabled;
		settings.SyncProxyUsing = _viewModel.ProxyUsing;
		settings.SyncManualProxyAddress = _viewModel.ManualProxyAddress;
		settings.SyncManualProxyPort = _viewModel.ManualProxyPort;
		settings.UiTaskbarTrayVisibility = _viewModel.TaskbarTrayVisibility;
		settings.UiAssistantMaxRecentItems = _viewModel.MaxRecentItems;
		// A null selection here, as for the font and theme below, leaves the stored value as it
		// was instead of clearing it.
		if (_viewModel.AssistantSelectedItem != null)
			settings.UiAssistantRootItemKey = _viewModel.AssistantSelectedItem.Key;
		settings.UiHotKeysNewSnippet = _viewModel.NewSnippetHotKey;
		settings.UiHotKeysPopupSearch = _viewModel.PopupSearchHotKey;
		if (_viewModel.SelectedFont != null)
			settings.UiCodeEditorFontName = _viewModel.SelectedFont.FamilyNames.Values.FirstOrDefault();
		settings.UiCodeEditorFontSize = _viewModel.FontSize;
		settings.UiCodeEditorWordWrap = _viewModel.WordWrap;
		if (_viewModel.Theme != null)
			settings.UiCodeEditorTheme = _viewModel.Theme.Name;

		var context = _storageUpdater.BeginTransaction();
		foreach (var highlight in _viewModel.Highlights)
		{
			// The flag is stored inverted under the hidden key, so a visible highlight writes
			// false.
			context.SetProperty<Highlight>(highlight.Key, Highlight.IsHiddenKey, !highlight.IsVisible);
			context.SetProperty<Highlight>(highlight.Key, "IsDefault", highlight.IsDefault);
		}
		context.Commit();
	}
}
