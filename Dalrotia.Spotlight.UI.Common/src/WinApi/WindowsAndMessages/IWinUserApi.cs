using System;
using System.Text;
using Dalrotia.Spotlight.UI.Common.WinApi.DataExchange;
using Dalrotia.Spotlight.UI.Common.WinApi.DisplayDevices;

namespace Dalrotia.Spotlight.UI.Common.WinApi.WindowsAndMessages
{
    public interface IWinUserApi
    {
        /// <summary>
        /// The lParam is passed by ref so the COPYDATASTRUCT can be marshalled to the target
        /// window. The return value is zero on failure or timeout, and the reply arrives through
        /// result.
        /// </summary>
        IntPtr SendMessageTimeout(
            IntPtr hWnd,
            int message,
            IntPtr wParam,
            ref COPYDATASTRUCT lParam,
            SendMessageTimeoutFlags flags,
            uint timeout,
            out IntPtr result
        );

        /// <summary>
        /// The callback must return true to keep enumerating; returning false stops early. The
        /// delegate must stay referenced until the call returns.
        /// </summary>
        bool EnumThreadWindows(
            int dwThreadId,
            WinApiDelegates.EnumDelegate lpfn,
            IntPtr lParam
        );

        /// <summary>
        /// uFlags decides which of the position, size and z-order arguments are ignored, so x, y,
        /// cx and cy matter only when the flags don't suppress them.
        /// </summary>
        bool SetWindowPos(
            IntPtr hWnd,
            IntPtr hWndInsertAfter,
            int x,
            int y,
            int cx,
            int cy,
            WinApiConstants.Swps uFlags
        );

        bool GetWindowRect(
            IntPtr hWnd,
            out Rect lpRect
        );

        /// <summary>
        /// A property set with SetProp should be removed with RemoveProp under the same string
        /// before the window is destroyed.
        /// </summary>
        bool SetProp(
            IntPtr hWnd,
            string lpString,
            IntPtr hData
        );

        IntPtr GetProp(
            IntPtr hWnd,
            string lpString
        );

        IntPtr RemoveProp(
            IntPtr hWnd,
            string lpString
        );

        /// <summary>
        /// Lets the given message through UIPI from lower-integrity processes for this window only.
        /// Reset restores the default filtering.
        /// </summary>
        bool ChangeWindowMessageFilterEx(
            IntPtr hWnd,
            uint msg,
            MessageFilterAction action,
            IntPtr changeInfo
        );

        bool IsIconic(
            IntPtr hWnd
        );

        void ShowWindowAsync(
            IntPtr hWnd,
            int nCmdShow
        );

        bool IsZoomed(
            IntPtr hWnd
        );

        void SetForegroundWindow(
            IntPtr hWnd
        );

        IntPtr GetForegroundWindow();

        /// <summary>
        /// parameter processId: pass 0 for getting the current thread id
        /// </summary>
        IntPtr GetWindowThreadProcessId(
            IntPtr hWnd,
            IntPtr processId
        );

        /// <summary>
        /// A nonzero fAttach joins the input queues and zero detaches them, so each attach must
        /// later be paired with a detach.
        /// </summary>
        IntPtr AttachThreadInput(
            IntPtr idAttach,
            IntPtr idAttachTo,
            int fAttach
        );

        void BringWindowToTop(IntPtr hWnd);

        void SystemParametersInfo(
            uint uiAction,
            uint uParam,
            uint pvParam,
            uint fWinIni
        );

        void AllowSetForegroundWindow(int dwProcessId);

        /// <summary>
        /// The enumeration stops as soon as the callback returns false.
        /// </summary>
        void EnumWindows(
            WinApiDelegates.EnumWindowsProc lpEnumFunc,
            int lParam
        );

        /// <summary>
        /// Returned as ulong so one signature can hold both 32-bit and 64-bit window values.
        /// </summary>
        ulong GetWindowLong(
            IntPtr hWnd,
            int nIndex
        );

        /// <summary>
        /// nMaxCount must not exceed the builder's capacity, including the terminating null.
        /// </summary>
        int GetWindowText(
            IntPtr hWnd,
            StringBuilder lpString,
            int nMaxCount
        );

        /// <summary>
        ///         Returns the dimensions of the display monitor that contains the specified point.
        /// </summary>
        /// <param name="hMonitor">hMonitor,
        /// A handle to the display monitor of interest.</param>
        /// <param name="lpmi">Pointer to a MONITORINFO (https://docs.microsoft.com/en-us/windows/win32/api/winuser/ns-winuser-monitorinfo) structure that receives information about the specified display monitor </param>
        /// <returns>If the function succeeds, the return value is true.
        /// If the function fails, the return value is false</returns>
        bool GetMonitorInfo(
            IntPtr hMonitor,
            MonitorInfo lpmi
        );

        /// <summary>
        /// flags choose what is returned when the window touches no monitor, such as null or the
        /// nearest monitor.
        /// </summary>
        IntPtr MonitorFromWindow(IntPtr handle, int flags);

        /// <summary>
        /// Returns 96 at 100% scaling, so a scale factor is the value divided by 96; for example,
        /// 144 gives 1.5.
        /// </summary>
        uint GetDpiForWindow(IntPtr hwnd);
    }

    public static class WinApiDelegates
    {
        public delegate bool EnumDelegate(
            IntPtr hWnd,
            IntPtr lParam
        );

        public delegate bool EnumWindowsProc(IntPtr hWnd, int lParam);
    }

    /// <summary>
    /// Values are passed unchanged to ChangeWindowMessageFilterEx, so they must keep their native
    /// numbers.
    /// </summary>
    public enum MessageFilterAction : uint
    {
        Reset = 0,
        Allow = 1,
        Disallow = 2
    }


    /// <remarks>
    /// Flags for SendMessageTimeout - NOTE: None of the timeout controls work on windows XP after SP2 - Read more here: http://support.microsoft.com/kb/853007/en-gb
    /// </remarks>
    [Flags]
    public enum SendMessageTimeoutFlags : uint
    {
        /// <summary>
        /// The calling thread is not prevented from processing other requests
        /// while waiting for the function to return.
        /// </summary>
        SMTO_NORMAL = 0,

        /// <summary>
        /// Prevents the calling thread from processing any other requests until
        /// the function returns.
        /// </summary>
        SMTO_BLOCK = 1,

        /// <summary>
        /// The function returns without waiting for the time-out period to elapse
        /// if the receiving thread appears to not respond or "hangs."
        /// </summary>
        SMTO_ABORTIFHUNG = 2,

        /// <summary>
        /// The function does not enforce the time-out period as long as the
        /// receiving thread is processing messages.
        /// </summary>
        SMTO_NOTIMEOUTIFNOTHUNG = 8,

        /// <summary>
        /// Microsoft Windows 2000/XP: The function returns 0 if the process
        /// that owns the window being messaged is terminated or the window handle
        /// becomes invalid during the time-out period. If you do not specify
        /// this value, the function returns 0 only if the calling thread terminates
        /// during the time-out period (Windows Server 2003 and later: or if the thread
        /// that owns the window being messaged is terminated or the window handle
        /// becomes invalid).
        /// </summary>
        SMTO_ERRORONEXIT = 0x20
    }
}
