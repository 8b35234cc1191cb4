/*
 * Declares the contracts for checking the Authenticode signature of a file or a running process
 * against a set of accepted certificate common names. It defines the error codes a check can
 * report, the verifier interface with a process overload and a path overload, and a stdcall
 * delegate shaped like WinVerifyTrust.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using Serilog;

namespace Dalrotia.Spotlight.Service.Worker.CertificateTools
{
    internal enum AuthenticodeError
    {
        Success = 0,
        ErrorNotValidSignature,
        ErrorUnknownSignature,
        ErrorEmptySignature,
        ErrorNotTrustworthySignature,
        ErrorCannotReadExecutablePath,
        ErrorCannotLoadWinTrust
    }

    internal interface IAuthenticodeVerifier
    {
        AuthenticodeVerificationResult VerifySignature(Process process, IEnumerable<string> validCommonNames);

        AuthenticodeVerificationResult VerifySignature(string file, IEnumerable<string> validCommonNames);
    }

    /// <summary>
    /// The stdcall attribute makes the delegate match the native calling convention, so a native
    /// function pointer can be marshalled to it and invoked.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate uint WinVerifyTrustDelegate
    (
        IntPtr hWnd,
        IntPtr pgActionID,
        IntPtr pWinTrustData
    );
}
