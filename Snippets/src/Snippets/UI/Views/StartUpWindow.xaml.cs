/*
 * Optionally imports demo data into the data store when the button is clicked, then sets a
 * settings flag and closes; pressing Escape closes without importing or setting the flag.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Snippets.Properties;

namespace Snippets.UI.Views
{
	/// <summary>
	/// Interaction logic for StartUpWindow.xaml
	/// </summary>
	public sealed partial class StartUpWindow : Window
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public StartUpWindow()
		{
			InitializeComponent();
		}

		#region Event-handling methods

		private void OnKeyDown(object sender, KeyEventArgs args)
		{
			if (args.Key == Key.Escape)
			{
				Close();
			}
		}

		private void OnClickButton(object sender, RoutedEventArgs args)
		{
			// A null (indeterminate) IsChecked counts as unchecked.
			if (OptionRadioButton.IsChecked.GetValueOrDefault())
			{
				try
				{
					ServiceLocator.Resolve<IDataStore>().ImportDemoData();
				}
				catch (Exception e)
				{
					// Logged rather than rethrown, so a failed import still lets the flag be set
					// and the window close.
					Logger.Error(Res.Error_Title, new object[] { e });
				}
			}

			ServiceLocator.Resolve<SettingsStore>().InstallSuppressDefaultSnippetsGenerationWindow = true;
			Close();
		}

		#endregion
	}
}
