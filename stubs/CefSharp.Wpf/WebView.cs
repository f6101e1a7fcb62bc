// Stand-in for CefSharp.Wpf.WebView, the Chromium browser control of CefSharp (no package of it is
// served). Only the members the program calls. No page is rendered and no script runs: the control
// reports itself initialized once it is loaded, Load reports the page loaded, EvaluateScript returns
// null.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace CefSharp.Wpf
{
	public class WebView : ContentControl, INotifyPropertyChanged, IDisposable
	{
		public WebView()
		{
			Loaded += OnLoaded;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public event EventHandler<LoadCompletedEventArgs> LoadCompleted;

		public bool IsBrowserInitialized { get; private set; }

		/// <summary>
		/// May be called from any thread; LoadCompleted is raised on it.
		/// </summary>
		public void Load(string url)
		{
			var handler = LoadCompleted;
			if (handler != null)
				handler(this, new LoadCompletedEventArgs(url));
		}

		public object EvaluateScript(string script)
		{
			return null;
		}

		public void Cut()
		{
		}

		public void Copy()
		{
		}

		public void Paste()
		{
		}

		public void Dispose()
		{
			Loaded -= OnLoaded;
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			if (IsBrowserInitialized)
				return;
			IsBrowserInitialized = true;
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs("IsBrowserInitialized"));
		}
	}
}
