using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Dalrotia.Spotlight.Common.Utils.CertificateTools;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// Checks the signatures of the program's assemblies: the lists the program hands over, and
    /// every assembly the domain loads later from the program's folder. Locked files stay locked
    /// for the life of this object, so a verified file cannot be swapped afterwards. Failures go to
    /// the event log under eventLogSourceName; an assembly that fails when it is loaded ends the
    /// process.
    /// </summary>
    public class AssemblyLoadVerifier
    {
        /// <summary>
        /// The exit code the programs use for assemblies that fail verification.
        /// </summary>
        public const int AssemblyVerificationFailedExitCode = -2;

        private readonly string _eventLogSourceName;
        private readonly string[] _validCommonNames;
        private readonly Lazy<IAuthenticodeVerifier> _verifier = new Lazy<IAuthenticodeVerifier>(() => new AuthenticodeVerifier());
        private readonly FilesLocker _filesLocker = new FilesLocker();
        private readonly ConcurrentDictionary<string, bool> _verified = new ConcurrentDictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
        private readonly string _baseDirectory;

        public AssemblyLoadVerifier(AppDomain domain, string eventLogSourceName, string[] validCommonNames)
        {
            _eventLogSourceName = eventLogSourceName;
            _validCommonNames = validCommonNames;
            _baseDirectory = domain.BaseDirectory;
            domain.AssemblyLoad += OnAssemblyLoad;
        }

        /// <summary>
        /// False as soon as one assembly fails; the failure is written to the event log.
        /// </summary>
        public bool VerifyAssemblies(IEnumerable<string> assembliesAbsolutePath)
        {
            return assembliesAbsolutePath.All(VerifyAssembly);
        }

        public bool LockAndVerifyAssemblies(IEnumerable<string> assembliesAbsolutePath)
        {
            var paths = assembliesAbsolutePath.ToList();
            _filesLocker.LockAll(paths);
            return VerifyAssemblies(paths);
        }

        /// <summary>
        /// Locks the files that were not verified yet, so they cannot change before their check.
        /// </summary>
        public void LockUnverifiedAssemblies(IEnumerable<string> assembliesAbsolutePath)
        {
            _filesLocker.LockAll(assembliesAbsolutePath.Where(path => !_verified.ContainsKey(path)));
        }

        /// <summary>
        /// Assemblies from outside the program's folder (the framework's) are not checked.
        /// </summary>
        protected virtual void OnAssemblyLoad(object sender, AssemblyLoadEventArgs args)
        {
            var assembly = args.LoadedAssembly;
            if (assembly.IsDynamic || string.IsNullOrEmpty(assembly.Location))
            {
                return;
            }

            var directory = Path.GetDirectoryName(assembly.Location);
            if (!string.Equals(Path.GetFullPath(directory ?? string.Empty).TrimEnd(Path.DirectorySeparatorChar),
                    Path.GetFullPath(_baseDirectory).TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            if (!VerifyAssembly(assembly.Location))
            {
                Environment.Exit(AssemblyVerificationFailedExitCode);
            }
        }

        private bool VerifyAssembly(string path)
        {
            if (_verified.ContainsKey(path))
            {
                return true;
            }

            var result = _verifier.Value.VerifySignature(path, _validCommonNames);
            if (!result.IsSuccessful)
            {
                EventLog.WriteEntry(_eventLogSourceName,
                    $"Assembly verification failed for {path}: {result.Error} (trust check result {result.TrustCheckResult}, error {result.LastWin32Error})",
                    EventLogEntryType.Error);
                return false;
            }

            _verified[path] = true;
            return true;
        }
    }
}
