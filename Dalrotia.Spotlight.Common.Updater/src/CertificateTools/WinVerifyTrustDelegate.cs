/*
 * Declares a stdcall native function pointer shape that takes three raw pointers and returns an
 * unsigned status.
 */
using System;
using System.Runtime.InteropServices;

namespace Dalrotia.Spotlight.Common.Updater.CertificateTools;

[UnmanagedFunctionPointer(CallingConvention.StdCall)]
internal delegate uint WinVerifyTrustDelegate(IntPtr hWnd, IntPtr pgActionID, IntPtr pWinTrustData);
