/*
 * Declares the Win32 FlashWindow import from user32.dll, which flashes the window with the given
 * handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public static class FlashWindowNativeMethods
    {
        /// <remarks>https://msdn.microsoft.com/en-us/library/windows/desktop/ms633515.aspx</remarks>
        [DllImport("user32.dll")]
        public static extern int FlashWindow(IntPtr Hwnd, bool Revert);
    }
}
