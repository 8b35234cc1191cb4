using System.Runtime.InteropServices;

namespace Dalrotia.Spotlight.UI.Common.WinApi.DisplayDevices
{
    /// <summary>
    /// The RECT structure defines a rectangle by the coordinates of its upper-left and lower-right corners.https://www.pinvoke.net/default.aspx/Structures/RECT.html
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Rect
    {
        /// <summary>
        /// Field order and sequential layout must match the native RECT; reordering fields breaks
        /// marshalling. Right and Bottom are exclusive edges, so width is Right - Left.
        /// </summary>
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}
