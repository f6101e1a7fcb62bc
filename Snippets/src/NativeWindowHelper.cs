/*
 * Declares the user32 and kernel32 functions the program calls through P/Invoke, plus two small
 * wrappers around window calls. The Bool marshaling maps the 4-byte Win32 BOOL onto a .NET bool,
 * and functions marked SetLastError let a caller read the Win32 error code after a failure.
 * GetWindowTitle asks for the title's length first and then reads it into a buffer of that size.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// The Win32 calls of the program: foreground window, clipboard, clipboard viewer chain and
/// global hot keys.
/// </summary>
internal static class NativeWindowHelper
{
    [DllImport("user32.dll")]
    public static extern IntPtr GetForegroundWindow();

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool SetForegroundWindow(IntPtr hWnd);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool AllowSetForegroundWindow(int dwProcessId);

    [DllImport("user32.dll")]
    public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

    /// <summary>
    /// CharSet.Unicode makes the runtime call the wide-character versions, so titles come back as
    /// UTF-16 without conversion.
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern int GetWindowTextLength(IntPtr hWnd);

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

    /// <summary>
    /// SetLastError keeps the Win32 error code, so Marshal.GetLastWin32Error right after a failed
    /// call tells why it failed.
    /// </summary>
    [DllImport("user32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool OpenClipboard(IntPtr hWndNewOwner);

    [DllImport("user32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool CloseClipboard();

    [DllImport("user32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool EmptyClipboard();

    [DllImport("user32.dll", SetLastError = true)]
    public static extern IntPtr GetClipboardData(uint uFormat);

    [DllImport("user32.dll", SetLastError = true)]
    public static extern IntPtr SetClipboardData(uint uFormat, IntPtr hMem);

    [DllImport("user32.dll", SetLastError = true)]
    public static extern IntPtr SetClipboardViewer(IntPtr hWndNewViewer);

    [DllImport("user32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool ChangeClipboardChain(IntPtr hWndRemove, IntPtr hWndNewNext);

    [DllImport("user32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

    [DllImport("user32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool UnregisterHotKey(IntPtr hWnd, int id);

    /// <summary>
    /// Sizes are IntPtr because the native SIZE_T is pointer-sized, 4 bytes in a 32-bit process and
    /// 8 in a 64-bit one.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern IntPtr GlobalAlloc(uint uFlags, IntPtr dwBytes);

    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern IntPtr GlobalLock(IntPtr hMem);

    [DllImport("kernel32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool GlobalUnlock(IntPtr hMem);

    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern IntPtr GlobalSize(IntPtr hMem);

    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern IntPtr GlobalFree(IntPtr hMem);

    /// <summary>
    /// The title of the window, empty when it has none or the handle is not a window.
    /// </summary>
    public static string GetWindowTitle(IntPtr hWnd)
    {
        int length = GetWindowTextLength(hWnd);
        // A length of zero means no title or a call that failed; either way the empty string
        // returns without a second native call.
        if (length <= 0)
        {
            return string.Empty;
        }
        // One extra slot leaves room for the terminating null GetWindowText writes; for "Notepad"
        // the length is 7, the buffer 8, and all seven characters are copied.
        StringBuilder title = new StringBuilder(length + 1);
        GetWindowText(hWnd, title, title.Capacity);
        return title.ToString();
    }

    /// <summary>
    /// Brings the window to the foreground so that keystrokes sent next reach it.
    /// </summary>
    public static void FocusOnWindow(IntPtr hWnd)
    {
        // The result is ignored, so the caller gets no sign when Windows declines to change the
        // foreground window.
        SetForegroundWindow(hWnd);
    }
}
