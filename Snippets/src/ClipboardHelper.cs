/*
 * Reads and writes Unicode text on the Windows clipboard through native calls rather than the
 * managed Clipboard class. Each public call opens the clipboard for the app's main window,
 * retrying for up to about three seconds, does its work and closes it again. Failures are logged
 * rather than thrown, so a failed read gives an empty string. Writing encodes the text as UTF-16
 * with a two-byte terminator and hands a movable global block to the clipboard; reading copies
 * that block back out and cuts the text at its first null character.
 */
using System;
using System.Windows;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.Windows.Forms;
using System.Threading;


internal static class ClipboardHelper {
    private const uint CF_UNICODETEXT = 13;
    private const uint GMEM_MOVEABLE = 0x0002;
    private const uint GMEM_ZEROINIT = 0x0040;

    #region WinApi based clipboard assistant routine.
    /// <summary>
    /// Emptying first, while the clipboard is open, clears every format it held, so afterwards it
    /// holds only the new text; the bool from SetClipboardData is not checked here.
    /// </summary>
    public static void SetClipboardText(string strText) {
        try {
            if(!OpenClipboard()) {
                Logger.Error(StringTable.Get(-644039502));
                return;
            }
            EmptyClipboard();
            SetClipboardData(strText);
            CloseClipboard();
        } catch(Exception ex) {
            Logger.Error(StringTable.Get(-644039595), ex);
        }
    }

    /// <summary>
    /// An empty string comes back both when the clipboard holds no text and when reading fails, so
    /// callers cannot tell these cases apart.
    /// </summary>
    public static string GetClipboardText() {
        try {
            if(!OpenClipboard()) {
                Logger.Error(StringTable.Get(-644039502));
                return string.Empty;
            }
            string strText = GetClipboardDataString();
            CloseClipboard();
            return strText;
        } catch(Exception ex) {
            Logger.Error(StringTable.Get(-644039672), ex);
            return string.Empty;
        }
    }

    /// <summary>
    /// Another process may be holding the clipboard open, so this tries 30 times with 100 ms
    /// pauses, which is roughly three seconds before it gives up and returns false.
    /// </summary>
    private static bool OpenClipboard() {
        for(int i = 0; i < 30; ++i) {
            if(NativeWindowHelper.OpenClipboard(ServiceLocator.CurrentApp().GetMainWindowHandle())) {
                return true;
            }
            Thread.Sleep(100);
        }
        return false;
    }

    private static void CloseClipboard() {
        if(!NativeWindowHelper.CloseClipboard()) {
            Logger.Error(StringTable.Get(-644039641));
        }
    }

    /// <summary>
    /// A false result from the native call is only logged; the WPF Clipboard.Clear fallback runs
    /// only when the native call throws.
    /// </summary>
    private static void EmptyClipboard() {
        try {
            if(!NativeWindowHelper.EmptyClipboard()) {
                Logger.Error(StringTable.Get(-644039205));
            }
        } catch(Exception ex) {
            Logger.Error(StringTable.Get(-644039281), ex);
            System.Windows.Clipboard.Clear();
        }
    }

    /// <summary>
    /// Returns null when the clipboard has no data in that format or the block cannot be locked,
    /// and an empty array when the block size is zero. The handle still belongs to the clipboard,
    /// so it is only locked and unlocked here, never freed. GlobalSize can report more bytes than
    /// were written.
    /// </summary>
    private static byte[] GetClipboardData(uint type) {
        IntPtr hGlobal = NativeWindowHelper.GetClipboardData(type);
        if(hGlobal == IntPtr.Zero) {
            return null;
        }
        IntPtr size = NativeWindowHelper.GlobalSize(hGlobal);
        if(size == IntPtr.Zero) {
            return new byte[0];
        }
        IntPtr src_ptr = NativeWindowHelper.GlobalLock(hGlobal);
        if(src_ptr == IntPtr.Zero) {
            return null;
        }
        byte[] data = new byte[size.ToInt64()];
        Marshal.Copy(src_ptr, data, 0, data.Length);
        NativeWindowHelper.GlobalUnlock(hGlobal);
        return data;
    }

    private static string GetClipboardDataString() {
        byte[] data = GetClipboardData(CF_UNICODETEXT);
        if(data == null || data.Length == 0) {
            return string.Empty;
        }
        // Drops a trailing UTF-16 terminator; for example, "Hi" stored as the 6 bytes 48 00 69 00
        // 00 00 becomes 4 bytes.
        if(data[data.Length - 1] == 0 && data[data.Length - 2] == 0) {
            byte[] data_ = new byte[data.Length - 2];
            Array.Copy(data, data_, data.Length - 2);
            data = data_;
        }
        // The block can be larger than the text, so the text ends at its first terminator.
        string text = Encoding.Unicode.GetString(data);
        int end = text.IndexOf('\0');
        return end < 0 ? text : text.Substring(0, end);
    }


    /// <summary>
    /// The block is zero-filled, exactly data.Length bytes long, and unlocked before it is handed
    /// over. After SetClipboardData succeeds, the system owns the block and it must not be freed;
    /// on each failure path it is freed here.
    /// </summary>
    private static bool SetClipboardData(uint type, byte[] data) {
        IntPtr hGlobal = NativeWindowHelper.GlobalAlloc(GMEM_MOVEABLE | GMEM_ZEROINIT, new IntPtr(data.Length));
        if(hGlobal == IntPtr.Zero) {
            return false;
        }
        IntPtr target_ptr = NativeWindowHelper.GlobalLock(hGlobal);
        if(target_ptr == IntPtr.Zero) {
            NativeWindowHelper.GlobalFree(hGlobal);
            return false;
        }
        Marshal.Copy(data, 0, target_ptr, data.Length);

        NativeWindowHelper.GlobalUnlock(hGlobal);

        if(NativeWindowHelper.SetClipboardData(type, hGlobal) == IntPtr.Zero) {
            NativeWindowHelper.GlobalFree(hGlobal);
            return false;
        }

        return true;
    }

    /// <summary>
    /// CF_UNICODETEXT needs a two-byte null terminator, so "Hi" is stored as 6 bytes and an empty
    /// string as 2 zero bytes.
    /// </summary>
    private static bool SetClipboardData(string str) {
        byte[] data = Encoding.Unicode.GetBytes(str);
        byte[] data_ = new byte[data.Length + 2];
        Array.Copy(data, data_, data.Length);
        data_[data_.Length - 2] = 0;
        data_[data_.Length - 1] = 0;
        return SetClipboardData(CF_UNICODETEXT, data_);
    }

    #endregion
}
