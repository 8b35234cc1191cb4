using System;
using System.Runtime.InteropServices;
using System.Text;
using Dalrotia.Spotlight.UI.Common.WinApi.DataExchange;
using Dalrotia.Spotlight.UI.Common.WinApi.DisplayDevices;

namespace Dalrotia.Spotlight.UI.Common.WinApi.WindowsAndMessages
{
    /// <summary>
    /// IWinUserApi straight onto user32.
    /// </summary>
    public sealed class WinUserApi : IWinUserApi
    {
        public IntPtr SendMessageTimeout(IntPtr hWnd, int message, IntPtr wParam, ref COPYDATASTRUCT lParam,
            SendMessageTimeoutFlags flags, uint timeout, out IntPtr result) =>
            NativeMethods.SendMessageTimeout(hWnd, message, wParam, ref lParam, flags, timeout, out result);

        public bool EnumThreadWindows(int dwThreadId, WinApiDelegates.EnumDelegate lpfn, IntPtr lParam) =>
            NativeMethods.EnumThreadWindows(dwThreadId, lpfn, lParam);

        public bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, WinApiConstants.Swps uFlags) =>
            NativeMethods.SetWindowPos(hWnd, hWndInsertAfter, x, y, cx, cy, uFlags);

        public bool GetWindowRect(IntPtr hWnd, out Rect lpRect) => NativeMethods.GetWindowRect(hWnd, out lpRect);

        public bool SetProp(IntPtr hWnd, string lpString, IntPtr hData) => NativeMethods.SetProp(hWnd, lpString, hData);

        public IntPtr GetProp(IntPtr hWnd, string lpString) => NativeMethods.GetProp(hWnd, lpString);

        public IntPtr RemoveProp(IntPtr hWnd, string lpString) => NativeMethods.RemoveProp(hWnd, lpString);

        public bool ChangeWindowMessageFilterEx(IntPtr hWnd, uint msg, MessageFilterAction action, IntPtr changeInfo) =>
            NativeMethods.ChangeWindowMessageFilterEx(hWnd, msg, action, changeInfo);

        public bool IsIconic(IntPtr hWnd) => NativeMethods.IsIconic(hWnd);

        public void ShowWindowAsync(IntPtr hWnd, int nCmdShow) => NativeMethods.ShowWindowAsync(hWnd, nCmdShow);

        public bool IsZoomed(IntPtr hWnd) => NativeMethods.IsZoomed(hWnd);

        public void SetForegroundWindow(IntPtr hWnd) => NativeMethods.SetForegroundWindow(hWnd);

        public IntPtr GetForegroundWindow() => NativeMethods.GetForegroundWindow();

        public IntPtr GetWindowThreadProcessId(IntPtr hWnd, IntPtr processId) => NativeMethods.GetWindowThreadProcessId(hWnd, processId);

        public IntPtr AttachThreadInput(IntPtr idAttach, IntPtr idAttachTo, int fAttach) =>
            NativeMethods.AttachThreadInput(idAttach, idAttachTo, fAttach);

        public void BringWindowToTop(IntPtr hWnd) => NativeMethods.BringWindowToTop(hWnd);

        public void SystemParametersInfo(uint uiAction, uint uParam, uint pvParam, uint fWinIni) =>
            NativeMethods.SystemParametersInfo(uiAction, uParam, pvParam, fWinIni);

        public void AllowSetForegroundWindow(int dwProcessId) => NativeMethods.AllowSetForegroundWindow(dwProcessId);

        public void EnumWindows(WinApiDelegates.EnumWindowsProc lpEnumFunc, int lParam) => NativeMethods.EnumWindows(lpEnumFunc, lParam);

        public ulong GetWindowLong(IntPtr hWnd, int nIndex) => (uint)NativeMethods.GetWindowLong(hWnd, nIndex);

        public int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount) => NativeMethods.GetWindowText(hWnd, lpString, nMaxCount);

        public bool GetMonitorInfo(IntPtr hMonitor, MonitorInfo lpmi) => NativeMethods.GetMonitorInfo(hMonitor, lpmi);

        public IntPtr MonitorFromWindow(IntPtr handle, int flags) => NativeMethods.MonitorFromWindow(handle, flags);

        public uint GetDpiForWindow(IntPtr hwnd) => NativeMethods.GetDpiForWindow(hwnd);

        private static class NativeMethods
        {
            [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            internal static extern IntPtr SendMessageTimeout(IntPtr hWnd, int msg, IntPtr wParam, ref COPYDATASTRUCT lParam,
                SendMessageTimeoutFlags flags, uint timeout, out IntPtr result);

            [DllImport("user32.dll")]
            internal static extern bool EnumThreadWindows(int dwThreadId, WinApiDelegates.EnumDelegate lpfn, IntPtr lParam);

            [DllImport("user32.dll", SetLastError = true)]
            internal static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, WinApiConstants.Swps uFlags);

            [DllImport("user32.dll", SetLastError = true)]
            internal static extern bool GetWindowRect(IntPtr hWnd, out Rect lpRect);

            [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            internal static extern bool SetProp(IntPtr hWnd, string lpString, IntPtr hData);

            [DllImport("user32.dll", CharSet = CharSet.Unicode)]
            internal static extern IntPtr GetProp(IntPtr hWnd, string lpString);

            [DllImport("user32.dll", CharSet = CharSet.Unicode)]
            internal static extern IntPtr RemoveProp(IntPtr hWnd, string lpString);

            [DllImport("user32.dll", SetLastError = true)]
            internal static extern bool ChangeWindowMessageFilterEx(IntPtr hWnd, uint msg, MessageFilterAction action, IntPtr changeInfo);

            [DllImport("user32.dll")]
            internal static extern bool IsIconic(IntPtr hWnd);

            [DllImport("user32.dll")]
            internal static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

            [DllImport("user32.dll")]
            internal static extern bool IsZoomed(IntPtr hWnd);

            [DllImport("user32.dll")]
            internal static extern bool SetForegroundWindow(IntPtr hWnd);

            [DllImport("user32.dll")]
            internal static extern IntPtr GetForegroundWindow();

            [DllImport("user32.dll")]
            internal static extern IntPtr GetWindowThreadProcessId(IntPtr hWnd, IntPtr processId);

            [DllImport("user32.dll")]
            internal static extern IntPtr AttachThreadInput(IntPtr idAttach, IntPtr idAttachTo, int fAttach);

            [DllImport("user32.dll")]
            internal static extern bool BringWindowToTop(IntPtr hWnd);

            [DllImport("user32.dll")]
            internal static extern bool SystemParametersInfo(uint uiAction, uint uParam, uint pvParam, uint fWinIni);

            [DllImport("user32.dll")]
            internal static extern bool AllowSetForegroundWindow(int dwProcessId);

            [DllImport("user32.dll")]
            internal static extern bool EnumWindows(WinApiDelegates.EnumWindowsProc lpEnumFunc, int lParam);

            [DllImport("user32.dll")]
            internal static extern int GetWindowLong(IntPtr hWnd, int nIndex);

            [DllImport("user32.dll", CharSet = CharSet.Unicode)]
            internal static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

            [DllImport("user32.dll", CharSet = CharSet.Unicode)]
            internal static extern bool GetMonitorInfo(IntPtr hMonitor, [In, Out] MonitorInfo lpmi);

            [DllImport("user32.dll")]
            internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

            [DllImport("user32.dll")]
            internal static extern uint GetDpiForWindow(IntPtr hwnd);
        }
    }
}
