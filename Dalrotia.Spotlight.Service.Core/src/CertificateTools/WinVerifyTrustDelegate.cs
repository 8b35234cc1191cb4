/*
 * Lets a native stdcall function pointer with the Win32 WinVerifyTrust signature be called as a
 * managed delegate.
 */
using System;
using System.Runtime.InteropServices;

namespace Dalrotia.Spotlight.Service.Core.CertificateTools
{
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate uint WinVerifyTrustDelegate(IntPtr hWnd, IntPtr pgActionID, IntPtr pWinTrustData);
}
