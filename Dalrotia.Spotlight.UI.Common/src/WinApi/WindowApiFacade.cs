using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using Dalrotia.Spotlight.UI.Common.WinApi.WindowsAndMessages;

namespace Dalrotia.Spotlight.UI.Common.WinApi
{
    /// <summary>
    /// Window chores on top of IWinUserApi: window properties, the message filter, and bringing a
    /// window to the front even when another process owns the foreground.
    /// </summary>
    public sealed class WindowApiFacade : IWindowApiFacade
    {
        private const int SwRestore = 9;
        private const uint SpiSetForegroundLockTimeout = 0x2001;
        private const uint SpifSendChange = 0x2;
        private static readonly IntPtr HwndNoTopMost = new IntPtr(-2);

        private readonly IWinUserApi _winUserApi;

        public WindowApiFacade(IWinUserApi winUserApi)
        {
            _winUserApi = winUserApi;
        }

        public void ShowWindowNoTopMost(IntPtr hWnd)
        {
            _winUserApi.SetWindowPos(hWnd, HwndNoTopMost, 0, 0, 0, 0,
                WinApiConstants.Swps.NoMove | WinApiConstants.Swps.NoSize | WinApiConstants.Swps.ShowWindow);
        }

        public bool SetProperty(IntPtr hWnd, string name, int value) => _winUserApi.SetProp(hWnd, name, new IntPtr(value));

        public bool HasProperty(IntPtr hWnd, string name) => _winUserApi.GetProp(hWnd, name) != IntPtr.Zero;

        public void RemoveProperty(IntPtr hWnd, string name) => _winUserApi.RemoveProp(hWnd, name);

        public bool AllowWindowMessage(IntPtr hWnd, uint message) =>
            _winUserApi.ChangeWindowMessageFilterEx(hWnd, message, MessageFilterAction.Allow, IntPtr.Zero);

        public void SwitchToRunningInstance(string windowName) => SwitchToFirstFound(new[] { windowName });

        public bool SwitchToFirstFound(IEnumerable<string> windowNames)
        {
            foreach (var windowName in windowNames)
            {
                var hWnd = FindWindow(windowName);
                if (hWnd != IntPtr.Zero)
                {
                    BringToFront(hWnd);
                    return true;
                }
            }

            return false;
        }

        public void ActivateWindow(Window window)
        {
            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }

            window.Show();
            BringToFront(new WindowInteropHelper(window).Handle);
            window.Activate();
        }

        /// <summary>
        /// The first top-level window whose title is windowName, or zero.
        /// </summary>
        private IntPtr FindWindow(string windowName)
        {
            var found = IntPtr.Zero;
            _winUserApi.EnumWindows((hWnd, _) =>
            {
                var title = new StringBuilder(256);
                _winUserApi.GetWindowText(hWnd, title, title.Capacity);
                if (title.ToString() != windowName)
                {
                    return true;
                }

                found = hWnd;
                return false;
            }, 0);
            return found;
        }

        /// <summary>
        /// Windows lets only the foreground thread hand the foreground on, so this thread's input
        /// is attached to it for the switch; a minimized window is restored first.
        /// </summary>
        private void BringToFront(IntPtr hWnd)
        {
            if (_winUserApi.IsIconic(hWnd))
            {
                _winUserApi.ShowWindowAsync(hWnd, SwRestore);
            }

            var foregroundThread = _winUserApi.GetWindowThreadProcessId(_winUserApi.GetForegroundWindow(), IntPtr.Zero);
            var windowThread = _winUserApi.GetWindowThreadProcessId(hWnd, IntPtr.Zero);

            _winUserApi.SystemParametersInfo(SpiSetForegroundLockTimeout, 0, 0, SpifSendChange);
            _winUserApi.AttachThreadInput(windowThread, foregroundThread, 1);
            _winUserApi.BringWindowToTop(hWnd);
            _winUserApi.SetForegroundWindow(hWnd);
            _winUserApi.AttachThreadInput(windowThread, foregroundThread, 0);
        }
    }
}
