/*
 * Checks that a file, or a running process's executable, carries an Authenticode signature that
 * the operating system trusts and whose signer simple name is in a caller-supplied list. Checking
 * is skipped, and Success returned, when the assembly at the configured location has no readable
 * certificate. WinVerifyTrust is resolved once at construction from wintrust.dll in the system
 * directory and called through a delegate. A failed lookup leaves that delegate null, and the
 * error appears only when a check runs. Trust is checked first, then the signer certificate is
 * loaded and its name compared.
 */
using Dalrotia.Spotlight.Common.Utils.CertificateTools.NativeApi;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Dalrotia.Spotlight.Common.Utils.CertificateTools
{
    internal class AuthenticodeVerifier : IAuthenticodeVerifier
    {
        private readonly string _executingAssemblyLocation;
        private readonly WinVerifyTrustDelegate _winVerifyTrustDelegate;
        /// <summary>
        /// Null until the first VerifySignature call, then cached for the life of the instance, so
        /// the certificate at _executingAssemblyLocation is read at most once when it is signed.
        /// </summary>
        private bool? _executingAssemblySigned;
        /// <summary>
        /// Stays null when no certificate could be read; in that case the cached false in
        /// _executingAssemblySigned keeps the file from being read again.
        /// </summary>
        private string _executingAssemblyPublicKey;

        public AuthenticodeVerifier()
            : this(Assembly.GetExecutingAssembly().Location)
        {
        }

        /// <summary>
        ///     should be set for unit test cases or any other cases when need to verify another executable
        /// </summary>
        /// <param name="executingAssemblyLocation"></param>
        public AuthenticodeVerifier(string executingAssemblyLocation)
        {
            _executingAssemblyLocation = executingAssemblyLocation;
            // A missing library or entry point does not throw here; the null delegate is turned
            // into ErrorCannotLoadWinTrust in CheckTrustworthySignature.
            _winVerifyTrustDelegate = LoadVerifyTrustDelegate();
        }

        public AuthenticodeVerificationResult VerifySignature(string file, IEnumerable<string> validCommonNames)
        {
            // When the reference assembly is unsigned, every file passes without being opened,
            // whatever validCommonNames holds.
            if (!IsExecutingAssemblySigned())
            {
                return new AuthenticodeVerificationResult(AuthenticodeError.Success);
            }
            return CheckTrustworthySignature(file, validCommonNames);
        }

        public AuthenticodeVerificationResult VerifySignature(Process process, IEnumerable<string> validCommonNames)
        {
            string processPath;
            // Any failure reading the path, such as a handle that cannot be opened, becomes
            // ErrorCannotReadExecutablePath instead of an exception.
            if (!TryGetExecutablePath(process, out processPath))
            {
                return new AuthenticodeVerificationResult(AuthenticodeError.ErrorCannotReadExecutablePath);
            }

            return VerifySignature(processPath, validCommonNames);
        }

        internal AuthenticodeVerificationResult CheckTrustworthySignature(string file, IEnumerable<string> validCommonNames)
        {
            if (_winVerifyTrustDelegate == null)
            {
                return new AuthenticodeVerificationResult(AuthenticodeError.ErrorCannotLoadWinTrust);
            }
            uint trustCheckResult;
            int lastWin32Error;
            // The offline check runs first and the online check only if it fails. When both fail,
            // the reported result and Win32 error come from the online attempt, because the second
            // call overwrites the out values.
            if (!IsSignatureValid(file, out trustCheckResult, out lastWin32Error, preventOnlineCheck: true) && !IsSignatureValid(file, out trustCheckResult, out lastWin32Error, preventOnlineCheck: false))
            {
                return new AuthenticodeVerificationResult(AuthenticodeError.ErrorNotValidSignature)
                {
                    LastWin32Error = lastWin32Error,
                    TrustCheckResult = trustCheckResult
                };
            }

            // The certificate is read separately from the trust check; a file that passed trust
            // but whose certificate cannot be read gives ErrorEmptySignature.
            var foundCertificate = GetCertificateFromFile(file);
            if (foundCertificate == null)
            {
                return new AuthenticodeVerificationResult(AuthenticodeError.ErrorEmptySignature);
            }

            if (!IsKnownCommonName(foundCertificate, validCommonNames))
            {
                // The rejected certificate is returned so callers can see which signer was found.
                return new AuthenticodeVerificationResult(AuthenticodeError.ErrorUnknownSignature, foundCertificate);
            }

            return new AuthenticodeVerificationResult(AuthenticodeError.Success);
        }

        internal static X509Certificate GetCertificate(string file)
        {
            try
            {
                // Reads the signer certificate embedded in a signed file; a file with no readable
                // signature throws CryptographicException, which is mapped to null.
                return X509Certificate.CreateFromCertFile(file);
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        private static bool TryGetExecutablePath(Process process, out string executablePath)
        {
            try
            {
                // Catches every exception, including ones from reading process.Handle, so callers
                // only ever get true with a path or false with null.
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
            // Starts with 260 characters and doubles after each insufficient-buffer failure, 260
            // then 520 then 1040, until the path fits. On success the API writes the character
            // count back into capacity, which bounds ToString.
            var capacity = 260;
            var buffer = new StringBuilder();

            while (true)
            {
                buffer.Capacity = capacity;
                try
                {
                    NativeMethods.QueryFullProcessImageName(process, 0, buffer, ref capacity);
                    return buffer.ToString(0, capacity);
                }
                catch (Win32Exception ex)
                {
                    // Only the insufficient-buffer error retries; any other Win32 error leaves the
                    // loop and reaches TryGetExecutablePath.
                    if (ex.NativeErrorCode != NativeMethods.ErrorInsufficientBuffer)
                    {
                        throw;
                    }
                }

                capacity *= 2;
            }
        }

        private static bool IsKnownCommonName(X509Certificate2 certificate, IEnumerable<string> validCommonNames)
        {
            var commonName = certificate.GetNameInfo(X509NameType.SimpleName, false);
            // Compares the subject's simple name by exact, case-sensitive string equality; a null
            // list matches nothing and returns false.
            return validCommonNames?.Any(validCommonName => commonName == validCommonName) == true;
        }

        private static X509Certificate2 GetCertificateFromFile(string file)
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
            {
                _executingAssemblySigned = GetExecutingAssemblyCertificatePublicKey() != null;
            }
            return _executingAssemblySigned.Value;
        }

        private bool IsSignatureValid(string file, out uint trustCheckResult, out int lastWin32Error, bool preventOnlineCheck)
        {
            trustCheckResult = WinVerifyTrustNativeMethods.WinVerifyTrust(file, _winVerifyTrustDelegate, out lastWin32Error, preventOnlineCheck);

            // Zero, or the one extra result code listed here, counts as valid; every other
            // WinVerifyTrust result fails the check.
            return trustCheckResult == 0u
                || trustCheckResult == 0x800B0101u;
        }

        private WinVerifyTrustDelegate LoadVerifyTrustDelegate()
        {
            // Loading by full system-directory path takes wintrust.dll from there and not from the
            // search path.
            IntPtr hModule = NativeMethods.LoadLibraryEx(Path.Combine(Environment.SystemDirectory, "wintrust.dll"), IntPtr.Zero, 0);

            if (hModule == IntPtr.Zero)
            {
                return null;
            }

            IntPtr procAdress = NativeMethods.GetProcAddress(hModule, "WinVerifyTrust");
            if (procAdress == IntPtr.Zero)
            {
                return null;
            }

            // The delegate wraps the raw export, so its declared signature must match the native
            // WinVerifyTrust.
            return (WinVerifyTrustDelegate)Marshal.GetDelegateForFunctionPointer(procAdress, typeof(WinVerifyTrustDelegate));
        }

        private string GetExecutingAssemblyCertificatePublicKey()
        {
            if (_executingAssemblyPublicKey == null)
            {
                X509Certificate certificate = GetCertificate(_executingAssemblyLocation);
                if (certificate == null)
                {
                    return null;
                }
                _executingAssemblyPublicKey = certificate.GetPublicKeyString();
            }
            return _executingAssemblyPublicKey;
        }

        private static class NativeMethods
        {
            public const int ErrorInsufficientBuffer = 0x7A;

            [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern IntPtr LoadLibraryEx(String lpFileName, IntPtr hReservedNull, UInt32 dwFlags);

            /// <summary>
            /// Export names are ANSI strings, hence ANSI marshalling and exact spelling with no A/W
            /// suffix lookup.
            /// </summary>
            [DllImport("kernel32", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true,
                   BestFitMapping = false, ThrowOnUnmappableChar = true)]
            public static extern IntPtr GetProcAddress(IntPtr hModule, [MarshalAs(UnmanagedType.LPStr)] string procName);

            [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
            private static extern bool QueryFullProcessImageName([In] IntPtr hProcess, [In] int dwFlags, [Out] StringBuilder lpExeName, ref int lpdwSize);

            public static void QueryFullProcessImageName(Process process, int flags, StringBuilder exeName, ref int size)
            {
                // SetLastError on the import lets the parameterless Win32Exception pick up the
                // native error code that GetExecutablePath tests.
                if (!QueryFullProcessImageName(process.Handle, flags, exeName, ref size))
                {
                    throw new Win32Exception();
                }
            }
        }
    }
}
