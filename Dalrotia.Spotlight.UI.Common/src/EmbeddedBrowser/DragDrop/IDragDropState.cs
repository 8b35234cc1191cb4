/*
 * Contract to disable drag and drop on a window or its children, enable it with a callback, and
 * find a child window by class name.
 */
using System;

namespace Dalrotia.Spotlight.UI.Common.EmbeddedBrowser.DragDrop
{
    public interface IDragDropState
    {
        bool Disable(IntPtr hwndParent, bool children);
        bool Enable(IntPtr hWnd, IDragDropCallback callback);
        IntPtr FindWindow(IntPtr hWndParent, string className);
    }
}
