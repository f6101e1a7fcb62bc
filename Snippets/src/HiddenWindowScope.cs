/*
 * Keeps a hidden form in the Windows clipboard viewer chain for the life of a scope. The
 * constructor creates the form and calls SetClipboardViewer, storing the next viewer it returns.
 * Release unlinks the form with ChangeClipboardChain, disposes it and suppresses finalization; the
 * finalizer calls Release if the owner never does. Errors in either step are logged and swallowed,
 * which can leave the scope with no form or no chain entry.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Forms;

internal sealed class HiddenWindowScope {
    private IntPtr _hWndNextViewer;
    private HiddenForm _hiddenForm;

    public HiddenWindowScope() {
        this._hWndNextViewer = IntPtr.Zero;
        try {
            IntPtr owner_hWnd = IntPtr.Zero;
            this._hiddenForm = null;
            this._hiddenForm = new HiddenForm();
            owner_hWnd = this._hiddenForm.Handle;
            // Reading Handle creates the native window; a zero handle means creation failed, so
            // the form is kept but is never added to the chain.
            if(this._hiddenForm.Handle == IntPtr.Zero) {
                Logger.Error(StringTable.Get(-644038817));
                return;
            }
            this._hWndNextViewer = NativeWindowHelper.SetClipboardViewer(owner_hWnd);
        } catch(Exception ex) {
            Logger.Error(StringTable.Get(-644038907), ex);
            return;
        }
    }

    /// <summary>
    /// Fallback for when Release is never called; Release is safe to call twice because it nulls
    /// the form and resets the handle, and a released scope is not finalized.
    /// </summary>
    ~HiddenWindowScope() {
        Release();
    }

    public void Release() {
        if(this._hiddenForm != null && this._hiddenForm.Handle != IntPtr.Zero) {
            try {
                // The stored next-viewer handle lets the chain be relinked around this form as it
                // leaves.
                bool bResult = NativeWindowHelper.ChangeClipboardChain(this._hiddenForm.Handle, this._hWndNextViewer);
                if(!bResult) {
                    Logger.Error(StringTable.Get(-644038859));
                }
            } catch(Exception ex) {
                Logger.Error(StringTable.Get(-644039432), ex);
            }
            this._hiddenForm.Dispose();
            this._hiddenForm = null;
        }
        this._hWndNextViewer = IntPtr.Zero;
        GC.SuppressFinalize(this);
    }


    #region HiddenForm
    /// <summary>
    /// Turns WM_DRAWCLIPBOARD into a handled message in PreProcessMessage, so clipboard-change
    /// notifications reaching that step go no further.
    /// </summary>
    private sealed class HiddenForm : Form {
        private const int WM_DRAWCLIPBOARD = 0x0308;

        public HiddenForm() {
            this.Visible = false;
            ShowInTaskbar = false;
            ShowIcon = false;
        }

        public override bool PreProcessMessage(ref Message msg) {
            if(msg.Msg == WM_DRAWCLIPBOARD) {
                return true;
            }
            return base.PreProcessMessage(ref msg);
        }
    }
    #endregion
}
