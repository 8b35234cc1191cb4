/*
 * Managed layout of the Win32 COPYDATASTRUCT, which is sent with WM_COPYDATA to pass data between
 * windows.
 */
using System;
using System.Runtime.InteropServices;

namespace Dalrotia.Spotlight.UI.Common.WinApi.DataExchange
{
    /// <summary>
    /// http://msdn.microsoft.com/en-us/library/windows/desktop/ms649011(v=vs.85).aspx
    /// </summary>
    public struct COPYDATASTRUCT
    {
        public IntPtr dwData;
        public int cbData;

        /// <summary>
        /// lpData is marshaled as a pointer to a UTF-16 string, and cbData gives that data's size
        /// in bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string? lpData;
    }
}
