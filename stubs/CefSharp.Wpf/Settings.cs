// Stand-in for CefSharp.Settings (CefSharp is not served): the options the program passes to CEF.Initialize.
namespace CefSharp
{
	public class Settings
	{
		public bool PackLoadingDisabled { get; set; }
	}
}
