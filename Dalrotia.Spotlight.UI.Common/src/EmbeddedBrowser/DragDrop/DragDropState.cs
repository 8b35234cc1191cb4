using System;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.EmbeddedBrowser.DragDrop
{
    /// <summary>
    /// Takes the drop targets off a window (and its child windows), puts one on, and finds a child
    /// window by its class.
    /// </summary>
    [ExportEx(typeof(IDragDropState))]
    internal sealed class DragDropState : IDragDropState
    {
        private const uint Ok = 0;

        private readonly IDragDropInterop _interop;

        public DragDropState(IDragDropInterop interop)
        {
            _interop = interop;
        }

        /// <summary>
        /// True when every window had a drop target to take off.
        /// </summary>
        public bool Disable(IntPtr hwndParent, bool children)
        {
            var disabled = _interop.Revoke(hwndParent) == Ok;
            if (children)
            {
                _interop.EnumChildren(hwndParent, (hwnd, _) =>
                {
                    disabled &= _interop.Revoke(hwnd) == Ok;
                    return true;
                }, IntPtr.Zero);
            }

            return disabled;
        }

        public bool Enable(IntPtr hWnd, IDragDropCallback callback) => _interop.Register(hWnd, callback) == Ok;

        /// <summary>
        /// The first window below the parent with the class, or no window (zero).
        /// </summary>
        public IntPtr FindWindow(IntPtr hWndParent, string className)
        {
            var found = IntPtr.Zero;
            _interop.EnumChildren(hWndParent, (hwnd, _) =>
            {
                if (_interop.GetWindowClassName(hwnd) == className)
                {
                    found = hwnd;
                    return false;
                }

                return true;
            }, IntPtr.Zero);

            return found;
        }
    }
}
