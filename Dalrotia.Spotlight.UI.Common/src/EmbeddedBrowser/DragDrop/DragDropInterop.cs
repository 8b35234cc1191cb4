using System;
using System.Runtime.InteropServices;
using System.Text;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.EmbeddedBrowser.DragDrop
{
    /// <summary>
    /// IDragDropInterop straight onto user32 and ole32; a callback is registered as an OLE drop
    /// target through DropTarget.
    /// </summary>
    [ExportEx(typeof(IDragDropInterop))]
    internal sealed class DragDropInterop : IDragDropInterop
    {
        public bool EnumChildren(IntPtr hwndParent, EnumWindowsDelegate callback, IntPtr lparam) =>
            NativeMethods.EnumChildWindows(hwndParent, callback, lparam);

        public string GetWindowClassName(IntPtr hWnd)
        {
            var className = new StringBuilder(256);
            return NativeMethods.GetClassName(hWnd, className, className.Capacity) > 0 ? className.ToString() : string.Empty;
        }

        public uint Revoke(IntPtr hwnd) => NativeMethods.RevokeDragDrop(hwnd);

        public uint Register(IntPtr hwnd, IDragDropCallback callback) => NativeMethods.RegisterDragDrop(hwnd, new DropTarget(callback));

        /// <summary>
        /// The COM drop target OLE calls; true from the callback is S_OK, false S_FALSE.
        /// </summary>
        private sealed class DropTarget : IDropTarget
        {
            private readonly IDragDropCallback _callback;

            public DropTarget(IDragDropCallback callback)
            {
                _callback = callback;
            }

            public uint DragEnter(object dataObj, uint state, long pt, ref uint effect) => Result(_callback.DragEnter(dataObj, state, pt, ref effect));

            public uint DragOver(uint state, long pt, ref uint effect) => Result(_callback.DragOver(state, pt, ref effect));

            public uint DragLeave() => Result(_callback.DragLeave());

            public uint Drop(object dataObject, uint state, long pt, ref uint effect) => Result(_callback.Drop(dataObject, state, pt, ref effect));

            private static uint Result(bool handled) => handled ? 0u : 1u;
        }

        private static class NativeMethods
        {
            [DllImport("user32.dll")]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool EnumChildWindows(IntPtr hwndParent, EnumWindowsDelegate lpEnumFunc, IntPtr lParam);

            [DllImport("user32.dll", CharSet = CharSet.Unicode)]
            public static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

            [DllImport("ole32.dll")]
            public static extern uint RegisterDragDrop(IntPtr hwnd, IDropTarget pDropTarget);

            [DllImport("ole32.dll")]
            public static extern uint RevokeDragDrop(IntPtr hwnd);
        }
    }
}
