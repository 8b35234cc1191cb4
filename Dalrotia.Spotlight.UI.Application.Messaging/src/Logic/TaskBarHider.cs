/*
 * Moves a WPF window in or out of the Alt+Tab list by toggling the WS_EX_TOOLWINDOW bit in its
 * Win32 extended style. Each change reads the current style, changes only that bit and writes the
 * value back, so other style bits are kept. The native wrappers choose the 32-bit or pointer-sized
 * entry point by process bitness.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using DryIocAttributes;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Logic;

[ExportEx(typeof(ITaskBarHider))]
public class TaskBarHider : ITaskBarHider
{
    public void HideFromAltTab(Window window)
    {
        var styleFlags = GetWindowsStyleFlags(window);
        // Example: an extended style of 0x100 becomes 0x180.
        styleFlags |= (int)NativeMethods.ExtendedWindowStyles.WS_EX_TOOLWINDOW;
        SetWindowsStyleFlags(window, styleFlags);
    }

    public void ShowInAltTab(Window window)
    {
        int styleFlags = GetWindowsStyleFlags(window);
        //clear bit for tool window
        styleFlags &= ~(int)NativeMethods.ExtendedWindowStyles.WS_EX_TOOLWINDOW;
        // Example: 0x180 becomes 0x100, and a style without the bit stays unchanged.
        SetWindowsStyleFlags(window, styleFlags);
    }

    private int GetWindowsStyleFlags(Window window)
    {
        // The handle is zero until the window's native window has been created, so these calls
        // depend on that having happened.
        var windowHandle = new WindowInteropHelper(window).Handle;
        // GWL_EXSTYLE selects the extended style; the pointer-sized result is narrowed to int.
        return (int) NativeMethods.GetWindowLong(new HandleRef(window, windowHandle),
            (int)NativeMethods.GetWindowLongFields.GWL_EXSTYLE);
    }

    private static void SetWindowsStyleFlags(Window window, int styleFlags)
    {
        var windowHandle = new WindowInteropHelper(window).Handle;
        NativeMethods.SetWindowLong(new HandleRef(window, windowHandle), (int) NativeMethods.GetWindowLongFields.GWL_EXSTYLE,
            new HandleRef(styleFlags, (IntPtr) styleFlags));
    }

    private static class NativeMethods
    {
        public enum GetWindowLongFields : int
        {
            GWL_EXSTYLE = (-20)
        }

        [Flags]
        public enum ExtendedWindowStyles : int
        {
            WS_EX_TOOLWINDOW = 0x00000080
        }
        [DllImport("user32.dll", EntryPoint = "GetWindowLong", CharSet = CharSet.Auto)]
        private static extern IntPtr GetWindowLong32(HandleRef hWnd, int nIndex);
        
        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtr", CharSet = CharSet.Auto)]
        private static extern IntPtr GetWindowLongPtr64(HandleRef hWnd, int nIndex);
        
        [DllImport("user32.dll", EntryPoint = "SetWindowLong", CharSet = CharSet.Auto)]
        private static extern IntPtr SetWindowLongPtr32(HandleRef hWnd, int nIndex, HandleRef dwNewLong);
        
        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr", CharSet = CharSet.Auto)]
        private static extern IntPtr SetWindowLongPtr64(HandleRef hWnd, int nIndex, HandleRef dwNewLong);

        /// <summary>
        /// An IntPtr.Size of 4 means a 32-bit process, which uses GetWindowLong; 64-bit processes
        /// use GetWindowLongPtr, and SetWindowLong below makes the same choice.
        /// </summary>
        public static IntPtr GetWindowLong(HandleRef hWnd, int nIndex)
        {
            return IntPtr.Size == 4 ? GetWindowLong32(hWnd, nIndex) : GetWindowLongPtr64(hWnd, nIndex);
        }

        public static IntPtr SetWindowLong(HandleRef hWnd, int nIndex, HandleRef dwNewLong)
        {
            return IntPtr.Size == 4 ? SetWindowLongPtr32(hWnd, nIndex, dwNewLong) : SetWindowLongPtr64(hWnd, nIndex, dwNewLong);
        }
    }
}
