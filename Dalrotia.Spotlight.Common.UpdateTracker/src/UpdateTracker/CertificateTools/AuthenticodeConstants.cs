/*
 * Declares the contract for checking the Authenticode signature of a file or running process
 * against a set of allowed common names. It also defines the error codes such a check reports and
 * a delegate shaped like the native WinVerifyTrust function.
 */
using System;
using System.Runtime.InteropServices;

namespace Dalrotia.Spotlight.Common.UpdateTracker.CertificateTools
{
    internal interface IAuthenticodeVerifier
    {
        AuthenticodeVerificationResult VerifySignature(System.Diagnostics.Process process, System.Collections.Generic.IEnumerable<string> validCommonNames);

        AuthenticodeVerificationResult VerifySignature(string file, System.Collections.Generic.IEnumerable<string> validCommonNames);
    }

    internal enum AuthenticodeError
    {
        Success = 0,
        ErrorNotValidSignature = 1,
        ErrorUnknownSignature = 2,
        ErrorEmptySignature = 3,
        ErrorNotTrustworthySignature = 4,
        ErrorCannotReadExecutablePath = 5,
        ErrorCannotLoadWinTrust = 6
    }

    /// <summary>
    /// StdCall matches the calling convention of the native trust function, so a runtime function
    /// pointer can be marshaled to this delegate.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate uint WinVerifyTrustDelegate(IntPtr hWnd, IntPtr pgActionID, IntPtr pWinTrustData);
}
