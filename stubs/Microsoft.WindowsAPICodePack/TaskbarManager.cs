// Stand-in for Microsoft.WindowsAPICodePack.Taskbar.TaskbarManager of the Windows API Code Pack (no
// package of it is served): the members the program calls. Setting ApplicationId sets the process's
// explicit AppUserModelID, as the real one does.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.WindowsAPICodePack.Taskbar
{
	public class TaskbarManager
	{
		private static readonly TaskbarManager _instance = new TaskbarManager();

		private TaskbarManager()
		{
		}

		public static TaskbarManager Instance
		{
			get { return _instance; }
		}

		/// <summary>
		/// Windows 7 or later.
		/// </summary>
		public static bool IsPlatformSupported
		{
			get { return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= new Version(6, 1); }
		}

		public string ApplicationId
		{
			set { SetCurrentProcessExplicitAppUserModelID(value); }
		}

		[DllImport("shell32.dll", PreserveSig = false)]
		private static extern void SetCurrentProcessExplicitAppUserModelID([MarshalAs(UnmanagedType.LPWStr)] string appId);
	}
}
