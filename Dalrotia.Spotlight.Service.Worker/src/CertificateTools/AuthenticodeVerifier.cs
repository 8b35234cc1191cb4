/*
 * Checks Authenticode signatures of files and running processes through the WinVerifyTrust export
 * of System32 wintrust.dll, which is bound to a delegate once when the verifier is built.
 * VerifySignature first checks whether the assembly at the configured location carries a
 * certificate, and caches that answer. If it does not, every file passes. If it does,
 * CheckTrustworthySignature asks WinVerifyTrust, then loads the signer certificate and matches its
 * subject simple name against the caller's list. Each outcome is an AuthenticodeVerificationResult
 * carrying an AuthenticodeError, plus extra detail on some failure paths. The file also holds a
 * per-path read-lock bookkeeper and static lists of subject names to use as allowed names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Dalrotia.Spotlight.Service.Worker.CertificateTools
{
    /// <summary>
    /// Outcome of one verification; IsSuccessful is derived from Error alone, so the other
    /// properties are only detail that the shown code fills on specific failures.
    /// </summary>
    internal class AuthenticodeVerificationResult
    {
        public AuthenticodeVerificationResult(AuthenticodeError error)
        {
            Error = error;
        }

        internal AuthenticodeVerificationResult(AuthenticodeError error, X509Certificate2 certificate)
            : this(error)
        {
            Certificate = certificate;
        }

        public bool IsSuccessful => Error == AuthenticodeError.Success;

        public AuthenticodeError Error { get; set; }

        /// <summary>
        /// Raw WinVerifyTrust return value and Win32 last error from the last trust attempt; set
        /// only when the signature is rejected, otherwise left at zero.
        /// </summary>
        public uint TrustCheckResult { get; set; }

        public int LastWin32Error { get; set; }

        /// <summary>
        /// Set only when the signer's subject name is not in the allowed list; null on every other
        /// result, success included.
        /// </summary>
        internal X509Certificate2 Certificate { get; set; }
    }
    
    internal class AuthenticodeVerifier : IAuthenticodeVerifier
    {
        /// <summary>
        /// Path whose certificate decides whether checks are enforced at all; the parameterless
        /// constructor uses the executing assembly's location.
        /// </summary>
        private readonly string _executingAssemblyLocation;
        /// <summary>
        /// Bound once in the constructor; null when wintrust.dll or its export cannot be loaded,
        /// which makes every enforced check return ErrorCannotLoadWinTrust.
        /// </summary>
        private readonly WinVerifyTrustDelegate _winVerifyTrustDelegate;
        /// <summary>
        /// Lazily filled cache of whether the assembly at _executingAssemblyLocation has a
        /// certificate; null means not yet checked.
        /// </summary>
        private bool? _executingAssemblySigned;
        private string _executingAssemblyPublicKey;

        public AuthenticodeVerifier()
            : this(Assembly.GetExecutingAssembly().Location)
        { }

        public AuthenticodeVerifier(string executingAssemblyLocation)
        {
            _executingAssemblyLocation = executingAssemblyLocation;
            _winVerifyTrustDelegate = LoadVerifyTrustDelegate();
        }

        /// <summary>
        /// The signed-host answer is computed on the first call and then cached, so it stays fixed
        /// for the lifetime of this instance.
        /// </summary>
        public AuthenticodeVerificationResult VerifySignature(string file, IEnumerable<string> validCommonNames)
        {
            if (!IsExecutingAssemblySigned())
            {
                // We are only validating signatures if we are signed :)
                return new AuthenticodeVerificationResult(AuthenticodeError.Success);
            }

            return CheckTrustworthySignature(file, validCommonNames);
        }

        /// <summary>
        /// The image path is resolved before the signed-host check, so a failure to read it returns
        /// ErrorCannotReadExecutablePath even when checks would not be enforced.
        /// </summary>
        public AuthenticodeVerificationResult VerifySignature(Process process, IEnumerable<string> validCommonNames)
        {
            if (!TryGetExecutablePath(process, out var executablePath))
            {
                return new AuthenticodeVerificationResult(AuthenticodeError.ErrorCannotReadExecutablePath);
            }

            return VerifySignature(executablePath, validCommonNames);
        }

        /// <summary>
        /// Returns null instead of throwing when no certificate can be read from the file; the
        /// signed-host check treats that null as unsigned.
        /// </summary>
        internal static X509Certificate GetCertificate(string file)
        {
            try
            {
                var result = X509Certificate.CreateFromCertFile(file);

                return result;
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        /// <summary>
        /// Trust is checked before the certificate is read, so a file whose certificate loads but
        /// whose signature does not verify never reaches the name match.
        /// </summary>
        internal AuthenticodeVerificationResult CheckTrustworthySignature(string file, IEnumerable<string> validCommonNames)
        {
            if (_winVerifyTrustDelegate == null)
            {
                return new AuthenticodeVerificationResult(AuthenticodeError.ErrorCannotLoadWinTrust);
            }

            // The second call runs only if the first, with preventOnlineCheck true, did not
            // accept; both write the same out variables, so on rejection the reported codes come
            // from the second call.
            bool isSignatureValid =
                IsSignatureValid(file, out var trustCheckResult, out var lastWin32Error, preventOnlineCheck: true) ||
                IsSignatureValid(file, out trustCheckResult, out lastWin32Error, preventOnlineCheck: false);

            if (!isSignatureValid)
            {
                return new AuthenticodeVerificationResult(AuthenticodeError.ErrorNotValidSignature)
                {
                    LastWin32Error = lastWin32Error,
                    TrustCheckResult = trustCheckResult
                };
            }
            
            // The certificate is loaded separately from the trust check; a CryptographicException
            // here becomes ErrorEmptySignature.
            var certificate = GetCertificateFromFile(file);

            if (certificate == null)
            {
                return new AuthenticodeVerificationResult(AuthenticodeError.ErrorEmptySignature);
            }

            // A rejected signer's certificate is returned along with the error, while success
            // carries no certificate.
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

        /// <exception cref="Win32Exception">If could not get the process's executable path.</exception>
        private static string GetExecutablePath(Process process)
        {
            // Starts at 260 characters, and each ERROR_INSUFFICIENT_BUFFER doubles it (260, 520,
            // 1040 and so on) until the path fits or another error is thrown.
            int capacity = 260;
            var exeName = new StringBuilder();

            while (true)
            {
                exeName.Capacity = capacity;

                try
                {
                    // On success the API writes the number of characters copied, excluding the
                    // terminating null, back into capacity, which is why the string is cut to that
                    // length.
                    NativeMethods.QueryFullProcessImageName(process, 0, exeName, ref capacity);
                    
                    return exeName.ToString(0, capacity);
                }
                catch (Win32Exception e)
                {
                    if (e.NativeErrorCode == NativeMethods.ERROR_INSUFFICIENT_BUFFER)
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
            // The false argument selects the subject name rather than the issuer.
            var commonName = certificate.GetNameInfo(X509NameType.SimpleName, false);

            // The comparison is exact and case-sensitive; the ?. together with == true turns a
            // null list into false, and an empty list also gives false.
            return validCommonNames?.Any(validCommonName => commonName == validCommonName) == true;
        }


        private static X509Certificate2 GetCertificateFromFile(string file)
        {
            try
            {
                // Builds the certificate from the file itself; a file it cannot read one from
                // throws CryptographicException, which is mapped to null.
                return new X509Certificate2(file);
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        private bool IsExecutingAssemblySigned()
        {
            if (_executingAssemblySigned == null)
            {
                // A readable certificate counts as signed; a null key from
                // GetExecutingAssemblyCertificatePublicKey caches false.
                _executingAssemblySigned = GetExecutingAssemblyCertificatePublicKey() != null;
            }

            return _executingAssemblySigned.Value;
        }

        private bool IsSignatureValid(string file, out uint trustCheckResult, out int lastWin32Error,
            bool preventOnlineCheck)
        {
            trustCheckResult = WinVerifyTrustNativeMethods.WinVerifyTrust(file, _winVerifyTrustDelegate,
                out lastWin32Error, preventOnlineCheck);

            // Zero or the single other listed code counts as valid; any other return value
            // rejects.
            return trustCheckResult == 0u || trustCheckResult == 0x800B0101u;
        }

        private WinVerifyTrustDelegate LoadVerifyTrustDelegate()
        {
            // wintrust.dll is only available in WinXP and above
            // System32 should never be removed... install or not :)
            var system32Path = Path.Combine(Environment.SystemDirectory, "wintrust.dll");
            // The full System32 path means the loader does not search other directories for a
            // library of that name.
            var dllHandle = NativeMethods.LoadLibraryEx(system32Path, IntPtr.Zero, 0);

            // A failure to load the library or find the export yields null, which
            // CheckTrustworthySignature turns into ErrorCannotLoadWinTrust instead of the
            // constructor throwing.
            if (dllHandle == IntPtr.Zero)
            {
                return null;
            }

            var address = NativeMethods.GetProcAddress(dllHandle, "WinVerifyTrust");

            if (address == IntPtr.Zero)
            {
                return null;
            }

            return (WinVerifyTrustDelegate)Marshal.GetDelegateForFunctionPointer(address, typeof(WinVerifyTrustDelegate));
        }

        private string GetExecutingAssemblyCertificatePublicKey()
        {
            // Only a non-null key is cached, so a missing certificate would be read again on a
            // later call; IsExecutingAssemblySigned caches its own result and calls this only
            // once.
            if (_executingAssemblyPublicKey == null)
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
        
        private static class NativeMethods
        {
            public const int ERROR_INSUFFICIENT_BUFFER = 122;

            [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern IntPtr LoadLibraryEx(string lpFileName, IntPtr hReservedNull, uint dwFlags);

            /// <summary>
            /// Export names are ANSI strings, hence the ANSI marshalling with best-fit mapping
            /// turned off.
            /// </summary>
            [DllImport("kernel32", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
            public static extern IntPtr GetProcAddress(IntPtr hModule, [MarshalAs(UnmanagedType.LPStr)] string procName);

            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            private static extern bool QueryFullProcessImageName([In] IntPtr hProcess, [In] int dwFlags, [Out] StringBuilder lpExeName, ref int lpdwSize);

            public static void QueryFullProcessImageName(Process process, int flags, StringBuilder exeName, ref int size)
            {
                // The parameterless Win32Exception constructor picks up the last Win32 error kept
                // by SetLastError, which gives GetExecutablePath its NativeErrorCode.
                if (!QueryFullProcessImageName(process.Handle, flags, exeName, ref size))
                {
                    throw new Win32Exception();
                }
            }
        }
    }

    /// <summary>
    /// Keeps at most one FileLockHandle per path and releases them through UnlockAll, Unlock or
    /// Dispose; the paths given at construction are used only by the parameterless LockAll.
    /// </summary>
    internal class FilesLocker : IDisposable
    {
        private readonly ReadOnlyCollection<string> _filesPaths;

        private readonly Dictionary<string, FileLockHandle> _lockedFiles = new Dictionary<string, FileLockHandle>();

        public FilesLocker(ReadOnlyCollection<string> filesPaths = null)
        {
            // A null list becomes empty, so the parameterless LockAll then does nothing.
            _filesPaths = filesPaths ?? new ReadOnlyCollection<string>(new string[] { });
        }

        public virtual void LockAll()
        {
            LockAll(_filesPaths);
        }

        /// <summary>
        /// Locks paths in order; if one fails, the earlier ones stay locked and recorded until they
        /// are released.
        /// </summary>
        public virtual void LockAll(IEnumerable<string> filePaths)
        {
            foreach (var filePath in filePaths)
            {
                Lock(filePath);
            }
        }

        public void UnlockAll()
        {
            foreach (var fileLockHandle in _lockedFiles.Values)
            {
                fileLockHandle.Release();
            }
            // Cleared after releasing, so a later LockAll takes fresh handles.
            _lockedFiles.Clear();
        }

        /// <summary>
        /// Paths that are unknown or already unlocked are ignored.
        /// </summary>
        public void Unlock(string filePath)
        {
            if (_lockedFiles.ContainsKey(filePath))
            {
                _lockedFiles[filePath].Release();
                _lockedFiles.Remove(filePath);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Lock(string filePath)
        {
            // A path that is already present is skipped, and keys use the dictionary's default
            // case-sensitive comparison, so the same file under different casing gets a second
            // handle; the entry is added only after SetReadAccess returns.
            if (!_lockedFiles.ContainsKey(filePath))
            {
                _lockedFiles.Add(filePath, FileLockHandle.SetReadAccess(filePath));
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnlockAll();
            }
        }
    }

    /// <summary>
    /// Allowed subject simple names, matched exactly against the signer certificate's subject name.
    /// </summary>
    public static class KnownCommonNames
    {
        public static readonly string[] Dalrotia =
        {
            "Dalrotia Operations GmbH & Co. KG",
            "Dalrotia Operations GmbH",
            "Contoso Software Inc."
        };

        public static readonly string[] Microsoft =
        {
            "Microsoft Corporation"
        };
    }
}
