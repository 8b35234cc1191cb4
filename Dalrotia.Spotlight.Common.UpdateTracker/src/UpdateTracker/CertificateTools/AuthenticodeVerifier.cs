/*
 * Checks the Authenticode signature of a file, or of a running process's executable, and then
 * matches the signer's subject name against a list of accepted names. The constructor resolves
 * WinVerifyTrust from wintrust.dll into a delegate once. Every check after that goes through it:
 * trust check offline, then online, then certificate extraction, then name match. When the running
 * assembly has no readable certificate, VerifySignature reports Success without checking anything.
 * Whether it is signed is worked out on the first call and cached in the two nullable fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Dalrotia.Spotlight.Common.UpdateTracker.CertificateTools
{
    internal class AuthenticodeVerifier : IAuthenticodeVerifier
    {
        private readonly string _executingAssemblyLocation;
        private readonly WinVerifyTrustDelegate _winVerifyTrustDelegate;
        /// <summary>
        /// Null until IsExecutingAssemblySigned first runs; after that it holds the answer, so the
        /// certificate read happens at most once per instance.
        /// </summary>
        private bool? _executingAssemblySigned;
        /// <summary>
        /// Stays null when the assembly has no certificate, because nothing is cached in that case.
        /// </summary>
        private string? _executingAssemblyPublicKey;

        public AuthenticodeVerifier()
            : this(Assembly.GetExecutingAssembly().Location)
        {
        }

        public AuthenticodeVerifier(string executingAssemblyLocation)
        {
            _executingAssemblyLocation = executingAssemblyLocation;
            // Can be null if the library or export cannot be found; CheckTrustworthySignature
            // turns that into ErrorCannotLoadWinTrust.
            _winVerifyTrustDelegate = LoadVerifyTrustDelegate();
        }

        public AuthenticodeVerificationResult VerifySignature(string file, IEnumerable<string> validCommonNames)
        {
            if (!IsExecutingAssemblySigned())
            {
                // If we are not signed, then check was succesful, since we don't have lib to verify.
                return new(AuthenticodeError.Success);
            }

            return CheckTrustworthySignature(file, validCommonNames);
        }

        public AuthenticodeVerificationResult VerifySignature(Process process, IEnumerable<string> validCommonNames)
        {
            // Any exception raised while reading the path, for example when the process cannot be
            // opened, ends up here as a false return.
            if (!TryGetExecutablePath(process, out string? filePath))
            {
                return new(AuthenticodeError.ErrorCannotReadExecutablePath);
            }

            return VerifySignature(filePath, validCommonNames);
        }

        /// <returns>Returns the certificate. Otherwise null.</returns>
        internal static X509Certificate? GetCertificate(string file)
        {
            try
            {
                // A CryptographicException while reading yields null, which
                // GetExecutingAssemblyCertificatePublicKey treats as an unsigned assembly.
                return X509Certificate.CreateFromCertFile(file);
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        internal AuthenticodeVerificationResult CheckTrustworthySignature(string file, IEnumerable<string> validCommonNames)
        {
            if (_winVerifyTrustDelegate == null)
            {
                return new(AuthenticodeError.ErrorCannotLoadWinTrust);
            }

            // The online check runs only if the offline one fails, because && short-circuits. The
            // out values reported on failure therefore come from the online attempt.
            if (!IsSignatureValid(file, out uint trustCheckResult, out int lastWin32Error, preventOnlineCheck: true) &&
                !IsSignatureValid(file, out trustCheckResult, out lastWin32Error, preventOnlineCheck: false))
            {
                return new(AuthenticodeError.ErrorNotValidSignature)
                {
                    LastWin32Error = lastWin32Error,
                    TrustCheckResult = trustCheckResult
                };
            }

            // The trust check alone does not give the certificate, so it is read from the file
            // separately; a read failure shows up as null.
            var certificate = GetCertificateFromFile(file);
            if (certificate == null)
                return new(AuthenticodeError.ErrorEmptySignature);

            // The certificate goes back with this result so the caller can see which signer was
            // rejected.
            if (!IsKnownCommonName(certificate, validCommonNames))
                return new(AuthenticodeError.ErrorUnknownSignature, certificate);

            return new(AuthenticodeError.Success);
        }

        /// <summary>
        /// Turns every exception from GetExecutablePath into false, so VerifySignature(Process,
        /// ...) never throws for an unreadable path.
        /// </summary>
        private static bool TryGetExecutablePath(Process process, out string? executablePath)
        {
            try
            {
                executablePath = GetExecutablePath(process);
                return true;
            }
            catch
            {
                executablePath = null;
                return false;
            }
        }

        private static string GetExecutablePath(Process process)
        {
            // capacity is both the buffer size passed in and, on success, the character count
            // written back by QueryFullProcessImageName. ToString(0, capacity) therefore cuts the
            // text to the real path length.
            int capacity = 260;
            var builder = new StringBuilder();

            string path;
            while (true)
            {
                builder.Capacity = capacity;
                try
                {
                    NativeMethods.QueryFullProcessImageName(process, 0, builder, ref capacity);
                    path = builder.ToString(0, capacity);
                    break;
                }
                catch (Win32Exception ex)
                {
                    if (ex.NativeErrorCode == NativeMethods.ERROR_INSUFFICIENT_BUFFER)
                    {
                        // Doubles the buffer and tries again: 260, then 520, then 1040. The loop
                        // ends only on success or on a different error.
                        capacity *= 2;
                        continue;
                    }

                    // Any other native error leaves the loop, and TryGetExecutablePath catches it.
                    throw;
                }
            }

            return path;
        }

        private static bool IsKnownCommonName(X509Certificate2 certificate, IEnumerable<string> validCommonNames)
        {
            // Reads the subject's simple name, not the issuer's. The comparison below uses ==, so
            // the match is ordinal, exact and case-sensitive.
            var commonName = certificate.GetNameInfo(X509NameType.SimpleName, forIssuer: false);

            if (validCommonNames == null)
                return false;

            return validCommonNames.Any(validCommonName => commonName == validCommonName);
        }

        private static X509Certificate2? GetCertificateFromFile(string file)
        {
            try
            {
                return new X509Certificate2(file);
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        private bool IsExecutingAssemblySigned()
        {
            if (!_executingAssemblySigned.HasValue)
                _executingAssemblySigned = GetExecutingAssemblyCertificatePublicKey() != null;

            return _executingAssemblySigned.Value;
        }

        private bool IsSignatureValid(string file, out uint trustCheckResult, out int lastWin32Error, bool preventOnlineCheck)
        {
            trustCheckResult = WinVerifyTrustNativeMethods.WinVerifyTrust(file, _winVerifyTrustDelegate, out lastWin32Error, preventOnlineCheck);
            // Only 0 and the one listed code count as valid; any other result from WinVerifyTrust
            // is a failure.
            return trustCheckResult == 0 || trustCheckResult == 0x800B0101;
        }

        private WinVerifyTrustDelegate? LoadVerifyTrustDelegate()
        {
            // The library is loaded by full path under the system directory, so the DLL search
            // path is never consulted.
            var handle = NativeMethods.LoadLibraryEx(Path.Combine(Environment.SystemDirectory, "wintrust.dll"), IntPtr.Zero, 0);
            if (handle == IntPtr.Zero)
                return null;

            var winVerifyTrustFuncPtr = NativeMethods.GetProcAddress(handle, "WinVerifyTrust");
            if (winVerifyTrustFuncPtr == IntPtr.Zero)
                return null;

            // Wraps the native function pointer so WinVerifyTrustNativeMethods can call it through
            // the delegate.
            return (WinVerifyTrustDelegate)Marshal.GetDelegateForFunctionPointer(winVerifyTrustFuncPtr, typeof(WinVerifyTrustDelegate));
        }

        private string? GetExecutingAssemblyCertificatePublicKey()
        {
            if (_executingAssemblyPublicKey == null)
            {
                // Reads the certificate of the assembly file itself. If there is none, null is
                // returned and nothing is cached.
                var certificate = GetCertificate(_executingAssemblyLocation);

                if (certificate == null)
                    return null;

                _executingAssemblyPublicKey = certificate.GetPublicKeyString();
            }

            return _executingAssemblyPublicKey;
        }

        private static class NativeMethods
        {
            public const int ERROR_INSUFFICIENT_BUFFER = 0x7A;

            [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern IntPtr LoadLibraryEx(string lpFileName, IntPtr hReservedNull, uint dwFlags);

            [DllImport("kernel32", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true,
                ExactSpelling = true, SetLastError = true)]
            public static extern IntPtr GetProcAddress(
                IntPtr hModule,
                [MarshalAs(UnmanagedType.LPStr)] string procName);

            [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
            private static extern bool QueryFullProcessImageName(
                [In] IntPtr hProcess,
                [In] int dwFlags,
                [Out] StringBuilder lpExeName,
                ref int lpdwSize);

            /// <summary>
            /// SetLastError = true on the import lets the parameterless Win32Exception pick up the
            /// native error code, which GetExecutablePath checks.
            /// </summary>
            public static void QueryFullProcessImageName(Process process, int flags, StringBuilder exeName, ref int size)
            {
                if (!QueryFullProcessImageName(process.Handle, flags, exeName, ref size))
                    throw new Win32Exception();
            }
        }
    }
}
