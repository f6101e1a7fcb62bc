/*
 * Shows a crash report and, if the user asks, sends it with their comment on a background thread,
 * then closes the window. The report is read once on load and kept in a field so the worker can
 * use it. The include-data checkbox is saved before sending or closing. If the window closes while
 * a send is running, a flag tells the completion handler to skip its error dialog and its Close
 * call.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Resources;

namespace Snippets.UI.Views
{
	public sealed partial class CrashDialog : Window
	{
		private BackgroundWorker _worker;
		/// <summary>
		/// Set by StopSending only while a send is running, so that OnSendCompleted returns early.
		/// </summary>
		private bool _done;
		/// <summary>
		/// Stays null if reading the report threw during load.
		/// </summary>
		private string _report;

		public CrashDialog()
		{
			this.InitializeComponent();
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			try
			{
				this._report = Logger.GetReport();
				this.ReportBox.Text = this._report;
			}
			catch
			{
			}
		}

		private void OnCloseClick(object sender, RoutedEventArgs e)
		{
			this.SaveSettings();
			this.StopSending();
			this.Close();
		}

		private void SaveSettings()
		{
			try
			{
				// An unset (null) checkbox state is saved as false.
				ServiceLocator.Resolve<SettingsStore>().SetIncludeCrashData(this.IncludeDataCheckBox.IsChecked.GetValueOrDefault());
			}
			catch
			{
			}
		}

		private void OnSendClick(object sender, RoutedEventArgs e)
		{
			try
			{
				this.SaveSettings();
				StreamResourceInfo streamResourceInfo = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/Snippets;component/Resources/small-loading.gif"));
				if (streamResourceInfo != null)
				{
					this.LoadingPicture.Image = System.Drawing.Image.FromStream(streamResourceInfo.Stream);
				}

				this.SendButton.IsEnabled = false;
				this.SendButton.Content = "crashdialog_sending";
				this._done = false;
				this._worker = new BackgroundWorker();
				this._worker.DoWork += new DoWorkEventHandler(this.OnSendWork);
				this._worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.OnSendCompleted);
				// The comment is read here on the UI thread and passed as the worker argument,
				// because OnSendWork runs off the UI thread.
				this._worker.RunWorkerAsync(this.CommentBox.Text);
			}
			catch
			{
			}
		}

		private void OnSendWork(object sender, DoWorkEventArgs e)
		{
			int userId;

			try
			{
				// If the settings can't be read, the report is sent with user id 0.
				userId = ServiceLocator.Resolve<SettingsStore>().SyncUserId;
			}
			catch
			{
				userId = 0;
			}

			SyncApiClient.SendDiagnostics(this._report, (string)e.Argument, userId);
		}

		private void OnSendCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			try
			{
				this.LoadingPicture.Visible = false;
				// Returning here also skips the Close below, because the window is already
				// closing.
				if (this._done)
					return;

				if (e.Error != null)
				{
					Logger.Error("Sent crash report failed.", new object[] { e.Error });
					CustomDialogWindow dialogWindow = new CustomDialogWindow();
					dialogWindow.SetPrimaryButtonText("crashdialog_sent_failed_title");
					dialogWindow.Title = "error_occurred";
					dialogWindow.SetMessageText(String.Format("crashdialog_sent_failed_text", e.Error.Message));
					dialogWindow.ShowDialog();
				}
			}
			catch
			{
			}

			// Reached after a successful send and after the failure dialog is dismissed.
			this.Close();
		}

		private void StopSending()
		{
			// Does nothing when no send was started or the send has already finished.
			if (this._worker == null || this._worker.IsBusy == false)
			{
				return;
			}

			this._done = true;
			this._worker.Dispose();
		}

		private void OnClosed(object sender, EventArgs e)
		{
			this.StopSending();
		}
	}
}
