/*
 * Callback signature for window enumeration: a window handle and caller data in, bool out.
 */
using System;

namespace Dalrotia.Spotlight.UI.Common.EmbeddedBrowser.DragDrop
{
    public delegate bool EnumWindowsDelegate(IntPtr hwnd, IntPtr lparam);
}
