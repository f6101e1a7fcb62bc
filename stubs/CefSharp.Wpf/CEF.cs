// Stand-in for CefSharp.CEF (CefSharp is not served): the stand-in WebView needs no browser process,
// so initializing always succeeds.
namespace CefSharp
{
	public static class CEF
	{
		public static bool Initialize(Settings settings)
		{
			return true;
		}
	}
}
