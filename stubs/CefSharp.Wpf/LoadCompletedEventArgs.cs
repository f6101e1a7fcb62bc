// Stand-in for CefSharp.LoadCompletedEventArgs (CefSharp is not served): the page a WebView loaded.
using System;

namespace CefSharp
{
	public class LoadCompletedEventArgs : EventArgs
	{
		public LoadCompletedEventArgs(string url)
		{
			Url = url;
		}

		public string Url { get; private set; }
	}
}
