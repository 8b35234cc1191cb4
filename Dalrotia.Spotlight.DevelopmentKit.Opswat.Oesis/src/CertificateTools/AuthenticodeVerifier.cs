using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using static Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.CertificateTools.AuthenticodeVerifier;

namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.CertificateTools
{
    /// <summary>
    /// Service for detecting if a process file is signed
    /// </summary>
    /// <remarks>
    /// 1. This is a blocking, time-consuming process, due to the file read.
    /// 2. API call are necessary for revocation check
    /// </remarks>
    internal class AuthenticodeVerifier : IAuthenticodeVerifier
    {
        private readonly string _executingAssemblyLocation;
        private readonly WinVerifyTrustDelegate _winVerifyTrustDelegate;
        /// <summary>
        /// Null means the check has not run yet. After the first call the result, including false,
        /// is kept for the object's lifetime.
        /// </summary>
        private bool? _executingAssemblySigned;
        private string _executingAssemblyPublicKey;

        /// <summary>
        /// Instantiate the object using the current process executable path
        /// </summary>
        public AuthenticodeVerifier() : this(System.Reflection.Assembly.GetExecutingAssembly().Location)
        {
        }

        /// <summary>
        /// Instantiate the object using a given file path to compare the signatures against
        /// </summary>
        /// <param name="executingAssemblyLocation"></param>
        public AuthenticodeVerifier(string executingAssemblyLocation)
        {
            _executingAssemblyLocation = executingAssemblyLocation;
            // Resolved once per instance. A null delegate makes every check on a signed host
            // return ErrorCannotLoadWinTrust.
            _winVerifyTrustDelegate = LoadVerifyTrustDelegate();
        }

        /// <summary>
        /// Verify file process signatures
        /// </summary>
        /// <param name="file">the file path to be tested</param>
        /// <param name="validCommonNames">acceptable certificate common name values ("Microsoft", "Dalrotia")</param>
        /// <returns></returns>
        public AuthenticodeVerificationResult VerifySignature(string file, IEnumerable<string> validCommonNames)
        {
            // When the host assembly has no readable certificate, every file is reported as
            // Success and WinVerifyTrust is never called.
            if (!IsExecutingAssemblySigned())
            {
                return new AuthenticodeVerificationResult(AuthenticodeError.Success);
            }
            return CheckTrustworthySignature(file, validCommonNames);
        }

        /// <summary>
        /// Verify a given Process signanture
        /// </summary>
        /// <param name="process"></param>
        /// <returns></returns>
        /// <remarks>the file path will be extracted from the Process</remarks>
        public AuthenticodeVerificationResult VerifySignature(Process process, IEnumerable<string> validCommonNames)
        {
            // Any exception while reading the path, such as a denied handle or an exited process,
            // becomes ErrorCannotReadExecutablePath.
            if (!TryGetExecutablePath(process, out var filePath))
            {
                return new AuthenticodeVerificationResult(AuthenticodeError.ErrorCannotReadExecutablePath);
            }
            return VerifySignature(filePath, validCommonNames);
        }

        /// <summary>
        /// Gets the certificate for the given file
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        internal static X509Certificate GetCertificate(string file)
        {
            try
            {
                // For a signed file this yields the signer certificate. A file without one raises
                // CryptographicException, which maps to null here.
                return X509Certificate.CreateFromCertFile(file);
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        /// <summary>
        /// Call the Win API for signature check 
        /// </summary>
        /// <param name="file"></param>
        /// <param name="validCommonNames"></param>
        /// <returns></returns>
        internal AuthenticodeVerificationResult CheckTrustworthySignature(string file, IEnumerable<string> validCommonNames)
        {
            if (_winVerifyTrustDelegate == null)
            {
                return new AuthenticodeVerificationResult(AuthenticodeError.ErrorCannotLoadWinTrust);
            }
            // The first attempt passes preventOnlineCheck = true. The check is repeated with
            // preventOnlineCheck = false only if the first attempt fails. The error values
            // reported are always those of the last attempt made.
            var result = IsSignatureValid(file, out var trustCheckResult, out var lastWin32Error, true) ||
                         IsSignatureValid(file, out trustCheckResult, out lastWin32Error, false); // In case the first validation failed due to connection problems, we try a second time with revocation check

            if (!result)
            {
                return new AuthenticodeVerificationResult(AuthenticodeError.ErrorNotValidSignature)
                {
                    LastWin32Error = lastWin32Error,
                    TrustCheckResult = trustCheckResult,
                };
            }
            // The trust check has passed, so this only reads the signer certificate for the name
            // comparison. A read failure is reported as ErrorEmptySignature.
            var certificate = GetCertificateFromFile(file);

            if (certificate == null)
            {
                return new AuthenticodeVerificationResult(AuthenticodeError.ErrorEmptySignature);
            }
            if (!IsKnownCommonName(certificate, validCommonNames))
            {
                return new AuthenticodeVerificationResult(AuthenticodeError.ErrorUnknownSignature, certificate);
            }
            return new AuthenticodeVerificationResult(AuthenticodeError.Success);
        }

        #region Aux methods

        /// <summary>
        /// Tries to get the executable path from a given <see cref="Process"/>
        /// </summary>
        /// <param name="process"></param>
        /// <param name="executablePath"></param>
        /// <returns></returns>
        private static bool TryGetExecutablePath(Process process, out string executablePath)
        {
            // Catches every exception type, including those thrown by process.Handle, so callers
            // only see false.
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

        /// <summary>
        /// Loads the executable path of the given process
        /// </summary>
        private static string GetExecutablePath(Process process)
        {
            // The buffer starts at 260 characters and doubles on each ERROR_INSUFFICIENT_BUFFER:
            // 260, 520, 1040, and so on. Any other Win32 error is rethrown.
            var capacity = 260;
            var builder = new StringBuilder();

            while (true)
            {
                builder.Capacity = capacity;
                try
                {
                    NativeMethods.QueryFullProcessImageName(process, 0, builder, ref capacity);
                    // On success the API sets capacity to the number of characters written,
                    // excluding the terminating null, so the string is cut to exactly the path.
                    return builder.ToString(0, capacity);
                }
                catch (Win32Exception ex)
                {
                    if (ex.NativeErrorCode != NativeMethods.ERROR_INSUFFICIENT_BUFFER)
                        throw;
                }
                capacity *= 2;
            }
        }

        /// <summary>
        /// Checks if the certificate name is in the list of known names
        /// </summary>
        /// <param name="certificate"></param>
        /// <param name="validCommonNames"></param>
        /// <returns></returns>
        private static bool IsKnownCommonName(X509Certificate2 certificate, IEnumerable<string> validCommonNames)
        {
            // Reads the subject's simple name; passing false selects the subject rather than the
            // issuer.
            var commonName = certificate.GetNameInfo(X509NameType.SimpleName, false);
            if (validCommonNames == null)
            {
                return false;
            }
            // Plain string equality, so case and punctuation must match exactly. A null or empty
            // list accepts no name.
            return validCommonNames.Any(validCommonName => commonName == validCommonName);
        }

        /// <summary>
        /// Gets the certificate from the executable file
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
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

        /// <summary>
        /// Checks if the executing assembly is signed
        /// </summary>
        /// <returns></returns>
        private bool IsExecutingAssemblySigned()
        {
            if (_executingAssemblySigned == null)
            {
                // Only a non-null public key counts as signed.
                _executingAssemblySigned = GetExecutingAssemblyCertificatePublicKey() != null;
            }
            return _executingAssemblySigned.Value;
        }

        /// <summary>
        /// Wraps the API call for file signature check
        /// </summary>
        /// <param name="file"></param>
        /// <param name="trustCheckResult"></param>
        /// <param name="lastWin32Error"></param>
        /// <param name="preventOnlineCheck"></param>
        /// <returns></returns>
        private bool IsSignatureValid(string file, out uint trustCheckResult, out int lastWin32Error, bool preventOnlineCheck)
        {
            trustCheckResult = WinVerifyTrustNativeMethods.WinVerifyTrust(file, _winVerifyTrustDelegate, out lastWin32Error, preventOnlineCheck);
            // Besides zero, exactly one other status code is also accepted as a valid signature.
            return trustCheckResult == 0u ||
                   trustCheckResult == 0x800B0101u;
        }

        /// <summary>
        /// Loads the Win API for file signature check
        /// </summary>
        /// <returns></returns>
        private WinVerifyTrustDelegate LoadVerifyTrustDelegate()
        {
            // Loaded by full path from the system directory instead of by name search. The handle
            // is never freed, so the function pointer stays valid.
            var hModule = NativeMethods.LoadLibraryEx(Path.Combine(Environment.SystemDirectory, "wintrust.dll"), IntPtr.Zero, 0u);
            if (hModule == IntPtr.Zero) return null;
            var functionAddress = NativeMethods.GetProcAddress(hModule, "WinVerifyTrust");
            return functionAddress != IntPtr.Zero ? (WinVerifyTrustDelegate)Marshal.GetDelegateForFunctionPointer(functionAddress, typeof(WinVerifyTrustDelegate)) : null;
        }

        /// <summary>
        /// Gets the public key from the executing certificate
        /// </summary>
        private string GetExecutingAssemblyCertificatePublicKey()
        {
            if (_executingAssemblyPublicKey == null)
            {
                var executingAssemblyFile = GetCertificate(_executingAssemblyLocation);
                if (executingAssemblyFile == null)
                {
                    return null;
                }
                // Only a successful read is cached here. A failed read returns null and is retried
                // on the next call, unless the caller caches the outcome.
                _executingAssemblyPublicKey = executingAssemblyFile.GetPublicKeyString();
            }
            return _executingAssemblyPublicKey;
        }

        private static class NativeMethods
        {
            public const int ERROR_INSUFFICIENT_BUFFER = 0x7A;

            [DllImport("kernel32", EntryPoint = nameof(LoadLibraryEx), CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern IntPtr LoadLibraryEx(string lpFileName, IntPtr hReservedNull, uint dwFlags);

            [DllImport("kernel32", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
            public static extern IntPtr GetProcAddress(IntPtr hModule, [MarshalAs(UnmanagedType.LPStr)] string procName);

            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            private static extern bool QueryFullProcessImageName(
                [In] IntPtr hProcess,
                [In] int dwFlags,
                [Out] StringBuilder lpExeName,
                ref int lpdwSize);

            public static void QueryFullProcessImageName(Process process, int flags, StringBuilder exeName, ref int size)
            {
                // The parameterless Win32Exception takes the last Win32 error, which SetLastError
                // = true preserves. GetExecutablePath depends on its NativeErrorCode.
                if (!QueryFullProcessImageName(process.Handle, flags, exeName, ref size))
                {
                    throw new Win32Exception();
                }
            }
        }
        #endregion
    }
}
