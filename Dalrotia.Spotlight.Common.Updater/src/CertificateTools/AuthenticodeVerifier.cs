/*
 * Checks whether a file, or the executable behind a running process, has a valid Authenticode
 * signature from a signer whose subject common name is on a list the caller supplies. Both
 * VerifySignature overloads lead into CheckTrustworthySignature. That method calls WinVerifyTrust
 * through a delegate bound at construction from wintrust.dll in the system directory, then loads
 * the signer certificate and compares its simple name. The whole check is skipped and reported as
 * success when the assembly at the configured location has no readable certificate. That answer is
 * worked out once per instance and cached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Dalrotia.Spotlight.Common.Updater.CertificateTools
{
    /// <inheritdoc />
    internal class AuthenticodeVerifier : IAuthenticodeVerifier
    {
        private readonly string _executingAssemblyLocation;
        private readonly WinVerifyTrustDelegate _winVerifyTrustDelegate;

        /// <summary>
        /// Null until IsExecutingAssemblySigned first runs, then holds its answer for the life of
        /// this instance.
        /// </summary>
        private bool? _executingAssemblySigned;
        /// <summary>
        /// Public key string of the certificate at _executingAssemblyLocation; stays null while no
        /// certificate could be read, so GetExecutingAssemblyCertificatePublicKey retries the read
        /// on each call in that case.
        /// </summary>
        private string _executingAssemblyPublicKey;

        /// <summary>
        /// Uses the file of the assembly containing this class as the reference for whether
        /// signature checks apply at all.
        /// </summary>
        public AuthenticodeVerifier()
            : this(Assembly.GetExecutingAssembly().Location)
        {
            
        }

        /// <summary>
        /// WinVerifyTrust is bound here once; if loading fails the instance is still built with a
        /// null delegate, and every check of a signed assembly then reports
        /// ErrorCannotLoadWinTrust.
        /// </summary>
        public AuthenticodeVerifier(string executingAssemblyLocation)
        {
            _executingAssemblyLocation = executingAssemblyLocation;
            _winVerifyTrustDelegate = LoadVerifyTrustDelegate();
        }

        /// <inheritdoc />
        public AuthenticodeVerificationResult VerifySignature(string file, IEnumerable<string> validCommonNames)
        {
            // When the file at the configured assembly location carries no certificate, the target
            // file is not inspected at all and Success is returned.
            if (!IsExecutingAssemblySigned())
            {
                return new AuthenticodeVerificationResult(AuthenticodeError.Success);
            }

            return CheckTrustworthySignature(file, validCommonNames);
        }

        /// <inheritdoc />
        public AuthenticodeVerificationResult VerifySignature(Process process, IEnumerable<string> validCommonNames)
        {
            // Any exception while reading the image path, including from accessing process.Handle,
            // becomes ErrorCannotReadExecutablePath instead of propagating.
            if (!TryGetExecutablePath(process, out var executablePath))
            {
                return new AuthenticodeVerificationResult(AuthenticodeError.ErrorCannotReadExecutablePath);
            }

            return VerifySignature(executablePath, validCommonNames);
        }

        /// <summary>
        /// Returns null instead of throwing when the file holds no certificate that can be read.
        /// </summary>
        internal static X509Certificate GetCertificate(string file)
        {
            try
            {
                return X509Certificate.CreateFromCertFile(file);
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                return null;
            }
        }

        /// <summary>
        /// Runs the checks in a fixed order and returns at the first failure: trust function
        /// available, WinVerifyTrust accepts the file, a certificate can be loaded, its simple name
        /// is on the list. Only the signature failure carries the Win32 diagnostics, and only the
        /// unknown-name failure carries the certificate.
        /// </summary>
        internal AuthenticodeVerificationResult CheckTrustworthySignature(string file, IEnumerable<string> validCommonNames)
        {
            if (_winVerifyTrustDelegate == null)
            {
                return new AuthenticodeVerificationResult(AuthenticodeError.ErrorCannotLoadWinTrust);
            }

            // Tries first with online checks prevented and falls back to a check that allows them
            // only if the offline one fails; when both fail, the reported codes are those of the
            // second call.
            if (!IsSignatureValid(file, out var trustCheckResult, out int lastWin32Error, true) &&
                !IsSignatureValid(file, out trustCheckResult, out lastWin32Error, false))
            {
                return new AuthenticodeVerificationResult(AuthenticodeError.ErrorNotValidSignature)
                {
                    LastWin32Error = lastWin32Error,
                    TrustCheckResult = trustCheckResult
                };
            }

            var certificate = GetCertificateFromFile(file);

            if (certificate == null)
            {
                return new AuthenticodeVerificationResult(AuthenticodeError.ErrorEmptySignature);
            }

            // A null or empty validCommonNames list makes every signed file fail at this step.
            if (!IsKnownCommonName(certificate, validCommonNames))
            {
                return new AuthenticodeVerificationResult(AuthenticodeError.ErrorUnknownSignature, certificate);
            }

            return new AuthenticodeVerificationResult(AuthenticodeError.Success);
        }

        private static bool TryGetExecutablePath(Process process, out string executablePath)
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
            // Starts at 260 characters and doubles on ERROR_INSUFFICIENT_BUFFER (260, 520, 1040,
            // …) until the path fits; any other Win32 error is rethrown to TryGetExecutablePath.
            var capacity = 260;
            var builder = new StringBuilder();

            while (true)
            {
                builder.Capacity = capacity;

                try
                {
                    NativeMethods.QueryFullProcessImageName(process, 0, builder, ref capacity);
                    // On success the API writes the number of characters copied back into
                    // capacity, so that count, not the buffer size, bounds the returned string.
                    return builder.ToString(0, capacity);
                }
                catch (Win32Exception exception)
                {
                    if (exception.NativeErrorCode == NativeMethods.ERROR_INSUFFICIENT_BUFFER)
                    {
                        capacity *= 2;
                        continue;
                    }

                    throw;
                }
            }
        }

        private static bool IsKnownCommonName(X509Certificate2 certificate, IEnumerable<string> validCommonNames)
        {
            // Takes the subject's simple name (false selects subject, not issuer); the match is an
            // exact, case-sensitive string comparison.
            var commonName = certificate.GetNameInfo(X509NameType.SimpleName, false);

            if (validCommonNames is null)
            {
                return false;
            }

            return validCommonNames.Any(validCommonName => commonName == validCommonName);
        }

        private static X509Certificate2 GetCertificateFromFile(string file)
        {
            try
            {
                return new X509Certificate2(file);
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                return null;
            }
        }

        private bool IsExecutingAssemblySigned()
        {
            if (_executingAssemblySigned is null)
            {
                // Computed on the first call only, so a later change to the file on disk is not
                // noticed by this instance.
                _executingAssemblySigned = GetExecutingAssemblyCertificatePublicKey() != null;
            }

            return _executingAssemblySigned.Value;
        }

        private bool IsSignatureValid(string file, out uint trustCheckResult, out int lastWin32Error, bool preventOnlineCheck)
        {
            trustCheckResult = WinVerifyTrustNativeMethods.WinVerifyTrust(file, _winVerifyTrustDelegate, out lastWin32Error, preventOnlineCheck);
            // A status of 0 means the trust check passed; the one other listed status is also
            // accepted, and any other value counts as failure.
            return trustCheckResult == 0u || trustCheckResult == 0x800B0101u;
        }

        private WinVerifyTrustDelegate LoadVerifyTrustDelegate()
        {
            // Loaded by full system-directory path; a zero handle from this step or from the
            // lookup below leaves the verifier without a trust check.
            var library = NativeMethods.LoadLibraryEx(Path.Combine(Environment.SystemDirectory, "wintrust.dll"), IntPtr.Zero, 0u);

            if (library == IntPtr.Zero)
            {
                return null;
            }

            var functionPointer = NativeMethods.GetProcAddress(library, "WinVerifyTrust");

            if (functionPointer == IntPtr.Zero)
            {
                return null;
            }

            return (WinVerifyTrustDelegate)Marshal.GetDelegateForFunctionPointer(functionPointer, typeof(WinVerifyTrustDelegate));
        }

        private string GetExecutingAssemblyCertificatePublicKey()
        {
            if (_executingAssemblyPublicKey is null)
            {
                var certificate = GetCertificate(_executingAssemblyLocation);

                if (certificate == null)
                {
                    return null;
                }

                _executingAssemblyPublicKey = certificate.GetPublicKeyString();
            }

            return _executingAssemblyPublicKey;
        }

        /// <summary>
        /// Contains native methods.
        /// </summary>
        private static class NativeMethods
        {
            /// <summary>
            /// Win32 error code that GetExecutablePath treats as the signal to retry with a larger
            /// buffer.
            /// </summary>
            public const int ERROR_INSUFFICIENT_BUFFER = 122;

            [DllImport("kernel32.dll", EntryPoint = "LoadLibraryEx", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern IntPtr LoadLibraryEx(string lpFileName, IntPtr hReservedNull, uint dwFlags);

            [DllImport("kernel32.dll", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
            public static extern IntPtr GetProcAddress(IntPtr hModule, [MarshalAs(UnmanagedType.LPStr)] string procName);

            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            private static extern bool QueryFullProcessImageName([In] IntPtr hProcess, [In] int dwFlags, [Out] StringBuilder lpExeName, ref int lpdwSize);

            /// <summary>
            /// Wraps the raw P/Invoke so a false return becomes a Win32Exception carrying the last
            /// Win32 error, whose code GetExecutablePath inspects.
            /// </summary>
            public static void QueryFullProcessImageName(Process process, int flags, StringBuilder exeName, ref int size)
            {
                if (!QueryFullProcessImageName(process.Handle, flags, exeName, ref size))
                {
                    throw new Win32Exception();
                }
            }
        }
    }
}
