/// <summary>
/// http://pinvoke.net/default.aspx/Structures/MINMAXINFO.html
/// </summary>
/// http://msdn.microsoft.com/en-us/library/windows/desktop/ms632609(v=vs.85).aspx
/// http://msdn.microsoft.com/en-US/library/ms632605.aspx
namespace Dalrotia.Spotlight.UI.Common.WinApi.DisplayDevices
{
    /// <summary>
    /// Mirrors the Win32 MINMAXINFO layout, so the field order must stay as it is for marshaling;
    /// the first field is reserved.
    /// </summary>
    public struct MinMaxInfo
    {
        public Point Reserved;
        public Point MaxSize;
        public Point MaxPosition;
        public Point MinTrackSize;
        public Point MaxTrackSize;
    }

    /// <summary>
    /// Two 32-bit integers, matching the Win32 POINT layout.
    /// </summary>
    public struct Point
    {
        public int X;
        public int Y;
    }
}
