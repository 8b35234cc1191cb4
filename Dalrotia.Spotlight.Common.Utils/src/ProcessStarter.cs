/*
 * Runs executables only after taking a lock on the file and checking its Authenticode signature
 * against the accepted common names. Each signed entry point follows the same order: create an
 * ExecutableLock, Lock, VerifySignature, then start. The lock is held until the using block ends,
 * so it covers both the signature check and the launch. Results come back as a ProcessStartResult,
 * or as a Result that holds either the child's exit code or that failure value. StartAndForget
 * skips both the lock and the signature check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.CertificateTools;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// Registers this class with DryIoc as an IProcessStarter, appended next to any other non-keyed
    /// registrations of that interface.
    /// </summary>
    [ExportEx(typeof(IProcessStarter), IfAlreadyExported.AppendNotKeyed)]
    public class ProcessStarter : IProcessStarter
    {
        // https://msdn.microsoft.com/en-us/library/windows/desktop/ms682512(v=vs.85).aspx
        private const int SuccessExitCode = 0;

        private static readonly ILogger Logger =
            Logging.LoggerFactory.GetLogger<ProcessStarter>(Logging.Component.Default);

        /// <summary>
        /// Lazy, so the verifier is only built when the first signed start needs it.
        /// </summary>
        private readonly Lazy<IAuthenticodeVerifier> _verifier;
        /// <summary>
        /// Only read when a process is started in the active user's context.
        /// </summary>
        private readonly Lazy<IImpersonate> _impersonate;

        /// <summary>
        /// Passing null makes the other constructor create a default AuthenticodeVerifier.
        /// </summary>
        public ProcessStarter(Lazy<IImpersonate> impersonate)
            : this(impersonate, null)
        {
        }

        /// <summary>
        /// The verifier can be supplied here to replace the default one.
        /// </summary>
        internal ProcessStarter(Lazy<IImpersonate> impersonate, Lazy<IAuthenticodeVerifier> authenticodeVerifier)
        {
            _impersonate = impersonate;
            _verifier = authenticodeVerifier ?? new Lazy<IAuthenticodeVerifier>(() => new AuthenticodeVerifier());
        }

        /// <summary>
        /// Does not wait and does not keep the started Process; useShellExecute is false, so
        /// fileName must point to an executable.
        /// </summary>
        public ProcessStartResult StartAndForgetSigned(string fileName, string arguments)
        {
            using (var sharedFileGuard = ExecutableLock.Create(fileName))
            {
                // Concurrency issues? This file is already in use
                if (!sharedFileGuard.Lock())
                {
                    return ProcessStartResult.FileUnavailable;
                }

                // Valid signature
                if (!VerifySignature(fileName, KnownCommonNames.Dalrotia))
                {
                    return ProcessStartResult.InvalidSignature;
                }

                // StartProcess has already logged any exception, so a null result is mapped only
                // to ExecutionFailed.
                return ProcessLauncher.StartProcess(fileName, arguments, false) != null
                    ? ProcessStartResult.Succeeded
                    : ProcessStartResult.ExecutionFailed;
            }
        }

        /// <summary>
        /// The exit code is returned as the success value. A timeout or a start failure inside
        /// ProcessLauncher comes back as exit code -1, not as ExecutionFailed, because that method
        /// catches its own exceptions.
        /// </summary>
        public Result<int, ProcessStartResult> StartAndWaitSigned(string fileName, string arguments, TimeSpan timeout, bool useShellExecute = false)
        {
            return StartWaitSigned(fileName, arguments, timeout, useShellExecute);
        }

        public Result<int, ProcessStartResult> StartSigned(string fileName, string arguments, bool startInUserContext = false)
        {
            // Waits with no time limit; shell execute stays off.
            return StartWaitSigned(fileName, arguments, TimeSpan.FromMilliseconds(-1), startInUserContext: startInUserContext);
        }

        /// <summary>
        /// Starts a process that the caller has already configured. The caller keeps ownership of
        /// the process and must dispose it.
        /// </summary>
        public ProcessStartResult StartSigned(IProcess process)
        {
            Guard.NotNull(process, "process");
            // Only the process itself is checked for null; the lock and the signature check use
            // StartInfo.FileName as it stands.
            using (var sharedFileGuard = ExecutableLock.Create(process.StartInfo.FileName))
            {
                // Concurrency issues? This file is already in use
                if (!sharedFileGuard.Lock())
                {
                    return ProcessStartResult.FileUnavailable;
                }

                // Valid signature
                if (!VerifySignature(process.StartInfo.FileName, KnownCommonNames.Dalrotia))
                {
                    return ProcessStartResult.InvalidSignature;
                }

                try
                {
                    Logger.Information("Starting process {Process} with arguments {Arguments}", process.StartInfo.FileName, process.StartInfo.Arguments);
                    process.Start();
                    return ProcessStartResult.Succeeded;
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Failed to start process {FileName} with arguments {Arguments}", process.StartInfo.FileName, process.StartInfo.Arguments);
                    return ProcessStartResult.ExecutionFailed;
                }
            }
        }

        public bool StartAndForget(string fileName, string arguments)
        {
            if (ProcessLauncher.StartProcess(fileName, arguments, false) == null)
            {
                Logger.Error("Unable to launch '{FileName}': process could not be started.", fileName);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shared path for both Result-returning entry points: it checks the file name, locks and
        /// verifies the file, then starts the process either in the active user session or through
        /// ProcessLauncher.
        /// </summary>
        private Result<int, ProcessStartResult> StartWaitSigned(string fileName, string arguments, TimeSpan timeout, bool useShellExecute = false, bool startInUserContext = false)
        {
            // Rejects a null or whitespace-only name before any lock is created.
            Guard.NotNullOrWhitespace(fileName, "fileName");
            using (var sharedFileGuard = ExecutableLock.Create(fileName))
            {
                // Concurrency issues? This file is already in use
                if (!sharedFileGuard.Lock())
                {
                    return ProcessStartResult.FileUnavailable;
                }

                // Valid signature
                if (!VerifySignature(fileName, KnownCommonNames.Dalrotia))
                {
                    return ProcessStartResult.InvalidSignature;
                }

                Logger.Information("Installing component in {Context} context", startInUserContext ? "active user" : "default");

                try
                {
                    if (startInUserContext)
                    {
                        Logger.Information("Starting process {Process} with arguments {Arguments} in active user context.", fileName, arguments);
                        // Returns the process id of the child started in the active session; the
                        // child is looked up again by that id below.
                        var pid = _impersonate.Value.StartInActiveSession(fileName, arguments, false);
                        // GetProcessById throws if the child has already exited. The catch below
                        // then turns that into ExecutionFailed.
                        using (var process = Process.GetProcessById(pid))
                        {
                            // Opening the handle before the wait keeps the exit code readable.
                            var handle = process.Handle;
                            process.WaitForExit();
                            // The child's real exit code is returned. The timeout and
                            // useShellExecute arguments are ignored here.
                            return process.ExitCode;
                        }
                    }
                    Logger.Information("Starting process {Process} with arguments {Arguments}", fileName, arguments);
                    // Passes the caller's timeout on and leaves the fallback at its default of -1.
                    return ProcessLauncher.StartProcessAndWait(fileName, arguments, useShellExecute, timeout);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Failed to start process {FileName} with arguments {Arguments}", fileName, arguments);
                    return ProcessStartResult.ExecutionFailed;
                }
            }
        }

        /// <summary>
        /// Returns true only when the verifier reports success. Otherwise it logs the verifier's
        /// error string, last Win32 error and trust-check result.
        /// </summary>
        private bool VerifySignature(string fileName, IEnumerable<string> validCommonNames)
        {
            var result = _verifier.Value.VerifySignature(fileName, validCommonNames);
            if (result.IsSuccessful)
            {
                return true;
            }

            Logger.Error("Invalid file signature for {FileName}. ErrorString = {Error},LastWin32Error = {LastWin32Error},TrustCheckResult = {TrustCheckResult}",
                fileName,
                result.Error,
                result.LastWin32Error,
                result.TrustCheckResult);

            return false;
        }

        /// <summary>
        /// Wraps a FilesLocker over a single file. Lock turns any locking exception into false, and
        /// Dispose releases the locker on every return path of the using blocks above.
        /// </summary>
        private sealed class ExecutableLock : IDisposable
        {
            private readonly string _fileName;
            private readonly FilesLocker _locker;

            private ExecutableLock(string fileName)
            {
                _fileName = fileName;
                // FilesLocker takes a read-only collection, so the one name is wrapped in a
                // one-element list.
                _locker = new FilesLocker(new ReadOnlyCollection<string>(new List<string> { fileName }));
            }

            public static ExecutableLock Create(string fileName)
            {
                return new ExecutableLock(fileName);
            }

            public void Dispose()
            {
                _locker.Dispose();
            }

            /// <summary>
            /// Any exception from LockAll counts as the file being in use, and the method returns
            /// false.
            /// </summary>
            public bool Lock()
            {
                try
                {
                    _locker.LockAll();
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Unable to lock '{FileName}': the file is used by another process.", _fileName);
                    return false;
                }
            }
        }
    }
}
