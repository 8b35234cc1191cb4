using System.Runtime.InteropServices;

namespace Dalrotia.Spotlight.UI.Common.WinApi.DisplayDevices
{
    /// <summary>
    /// The native MONITORINFO, passed by reference (a class) so GetMonitorInfo can fill it; Size
    /// must hold the structure's size before the call.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class MonitorInfo
    {
        public int Size = Marshal.SizeOf(typeof(MonitorInfo));
        public Rect Monitor;
        public Rect WorkArea;
        public int Flags;
    }
}
