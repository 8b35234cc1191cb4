using System;
using System.Runtime.InteropServices;

namespace Dalrotia.Spotlight.Common.Utils.CertificateTools
{
    /// <summary>
    /// Must be stdcall to match the native WinVerifyTrust signature when called through a function
    /// pointer.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate uint WinVerifyTrustDelegate(IntPtr hWnd, IntPtr pgActionID, IntPtr pWinTrustData);
}
