using System;
using System.Runtime.InteropServices;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// WOW64 file system redirection of a 32-bit process on 64-bit Windows.
    /// </summary>
    public static class Win32Wow64
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool Wow64DisableWow64FsRedirection(ref IntPtr oldValue);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool Wow64RevertWow64FsRedirection(IntPtr oldValue);
    }
}
