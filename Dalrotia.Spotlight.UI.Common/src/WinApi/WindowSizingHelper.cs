using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Dalrotia.Spotlight.UI.Common.WinApi.DisplayDevices;
using Dalrotia.Spotlight.UI.Common.WinApi.WindowsAndMessages;

namespace Dalrotia.Spotlight.UI.Common.WinApi
{
    /// <summary>
    /// Keeps a window without system frame (WindowChrome, no caption) inside the work area of its
    /// monitor when maximized, so it does not cover the taskbar: WM_GETMINMAXINFO is answered with
    /// the work area of the nearest monitor. The window limits WPF adds to the same message stay.
    /// </summary>
    public sealed class WindowSizingHelper
    {
        private const int WmGetMinMaxInfo = 0x0024;
        private const int MonitorDefaultToNearest = 0x00000002;

        private readonly IWinUserApi _winUserApi = new WinUserApi();
        private HwndSource _source;

        /// <summary>
        /// The window must have its handle (from SourceInitialized on).
        /// </summary>
        public void Register(Window window)
        {
            _source = HwndSource.FromHwnd(new WindowInteropHelper(window).Handle);
            _source?.AddHook(WindowProc);
        }

        public void Unregister()
        {
            _source?.RemoveHook(WindowProc);
            _source = null;
        }

        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg != WmGetMinMaxInfo)
            {
                return IntPtr.Zero;
            }

            var monitor = _winUserApi.MonitorFromWindow(hwnd, MonitorDefaultToNearest);
            var monitorInfo = new MonitorInfo();
            if (monitor == IntPtr.Zero || !_winUserApi.GetMonitorInfo(monitor, monitorInfo))
            {
                return IntPtr.Zero;
            }

            // The maximized position is relative to the monitor's top-left corner.
            var info = (MinMaxInfo)Marshal.PtrToStructure(lParam, typeof(MinMaxInfo));
            info.MaxPosition.X = monitorInfo.WorkArea.Left - monitorInfo.Monitor.Left;
            info.MaxPosition.Y = monitorInfo.WorkArea.Top - monitorInfo.Monitor.Top;
            info.MaxSize.X = monitorInfo.WorkArea.Right - monitorInfo.WorkArea.Left;
            info.MaxSize.Y = monitorInfo.WorkArea.Bottom - monitorInfo.WorkArea.Top;
            Marshal.StructureToPtr(info, lParam, true);

            return IntPtr.Zero;
        }
    }
}
