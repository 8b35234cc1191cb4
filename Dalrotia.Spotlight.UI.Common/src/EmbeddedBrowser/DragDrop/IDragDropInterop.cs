/*
 * Wraps the native calls drag and drop needs: enumerating child windows, reading a window class
 * name, and registering or revoking a drop callback with uint results.
 */
using System;

namespace Dalrotia.Spotlight.UI.Common.EmbeddedBrowser.DragDrop
{
    public interface IDragDropInterop
    {
        bool EnumChildren(IntPtr hwndParent, EnumWindowsDelegate callback, IntPtr lparam);
        string GetWindowClassName(IntPtr hWnd);
        uint Revoke(IntPtr hwnd);
        uint Register(IntPtr hwnd, IDragDropCallback callback);
    }
}
