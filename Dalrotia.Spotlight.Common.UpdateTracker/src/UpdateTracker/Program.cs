/*
 * Waits for an update process to exit, then reports how it ended, and exits with an ExitCode. Main
 * does three things in order. It first limits native DLL searching to System32. It then locks and
 * verifies a listed assembly file. Last, it builds an UpdateTrackerRunner through Create and runs
 * it. Run checks the options and the postponed event file, finds the process by executable path,
 * and waits for it to exit. It then records the outcome in the registry and sends the postponed
 * event with the exit code attached. If sending does not finish within 30 seconds, the event file
 * is copied to the unsent events folder. The static logger is assigned in Create and shared by
 * every helper and by the unhandled-exception handler, so Create must run before Run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Dalrotia.Common.Mixpanel;
using Dalrotia.Spotlight.Common.Utils.CertificateTools;
using Dalrotia.Spotlight.Common.UpdateTracker.Utils;
using Dalrotia.Spotlight.Common.Utils;
using Microsoft.Win32;

namespace Dalrotia.Spotlight.Common.UpdateTracker
{
    static class Program
    {
        private static AssemblyLoadVerifier _assemblyLoadVerifier;

        private static void Main(string[] args)
        {
            // Runs before anything else, so any later native DLL load that relies on the default
            // search order looks only in System32 when the platform supports it.
            DllHijackPreventionHelper.PreventDllHijacking();

            _assemblyLoadVerifier = new AssemblyLoadVerifier(
                AppDomain.CurrentDomain,
                Process.GetCurrentProcess().ProcessName,
                KnownCommonNames.Dalrotia);

            // Each file name is resolved against the application base directory, giving the
            // absolute paths the verifier expects; this runs before the runner, which uses the
            // tracker factory, is created.
            VerifyAssemblies(new[]
            {
                "Dalrotia.Common.Mixpanel.dll"
            }.Select(file => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file)));

            ExitCode exitCode;
            // Disposing the runner disposes the shared logger once Run has returned.
            using (var runner = UpdateTrackerRunner.Create())
            {
                exitCode = runner.Run();
            }

            ExitProcess(exitCode);
        }

        /// <summary>
        /// Verify assemblies
        /// </summary>
        /// <param name="assembliesAbsolutePath">Absolute path of assemblies.</param>
        private static void VerifyAssemblies(IEnumerable<string> assembliesAbsolutePath)
        {
            try
            {
                // Both a false result and any exception end the process with
                // AssemblyVerificationFailed, so this method returns normally only when
                // verification passed.
                if (!_assemblyLoadVerifier.LockAndVerifyAssemblies(assembliesAbsolutePath))
                    ExitProcess(ExitCode.AssemblyVerificationFailed);
            }
            catch (Exception e)
            {
                // Writes to the Windows event log under the process name, because no file logger
                // exists yet at this point.
                EventLog.WriteEntry(Process.GetCurrentProcess().ProcessName,
                    $"Failed to verify assemblies: {e.Message}", EventLogEntryType.Error);
                ExitProcess(ExitCode.AssemblyVerificationFailed);
            }
        }

        /// <summary>
        /// Environment.Exit does not return, so code after these calls is not reached.
        /// </summary>
        private static void ExitProcess(ExitCode code) => Environment.Exit((int)code);
    }

    internal sealed class UpdateTrackerRunner : IDisposable
    {
        private readonly ProgramOptions _programOptions;
        private readonly IMixpanelEventTrackerFactory _mixpanelEventTrackerFactory;
        private readonly ProcessHelper _processHelper;
        private readonly StandardOutputMessenger _standardOutputMessenger;
        private readonly FileUtils _fileUtils;
        /// <summary>
        /// Static so that the static unhandled-exception handler can reach it; it stays null until
        /// Create assigns it, which is why the handler and Dispose use ?.
        /// </summary>
        private static Logger _logger;

        public UpdateTrackerRunner(ProgramOptions programOptions, IMixpanelEventTrackerFactory mixpanelEventTrackerFactory, ProcessHelper processHelper, StandardOutputMessenger standardOutputMessenger, FileUtils fileUtils)
        {
            _programOptions = programOptions;
            _mixpanelEventTrackerFactory = mixpanelEventTrackerFactory;
            _processHelper = processHelper;
            _standardOutputMessenger = standardOutputMessenger;
            _fileUtils = fileUtils;
        }

        /// <summary>
        /// Registers the crash handler first, so failures while building the options or the logger
        /// are also caught. It then builds one logger from the options' log path and passes it to
        /// every helper.
        /// </summary>
        public static UpdateTrackerRunner Create()
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            
            var programOptions = new ProgramOptions();
            _logger = new Logger(programOptions.LogPath);

            return new UpdateTrackerRunner
                (
                programOptions,
                new MixpanelEventTrackerFactory(),
                new ProcessHelper(_logger),
                new StandardOutputMessenger(_logger),
                new FileUtils(_logger)
                );
        }

        public ExitCode Run()
        {
            if (!_programOptions.Valid)
            {
                _logger.Error("Invalid input arguments");
                return ExitCode.InvalidInputArguments;
            }

            // A missing postponed event file is reported with the same code as invalid arguments.
            if (!File.Exists(_programOptions.PostponedEventPath))
            {
                _logger.Error("Postponed event file doesn't exist: " + _programOptions.PostponedEventPath);
                return ExitCode.InvalidInputArguments;
            }

            _logger.Info($"Update Tracker: {Process.GetCurrentProcess().MainModule?.FileVersionInfo.FileVersion}");
            TryWaitForUpdateProcessToComplete(out var process, out var exitCode);

            // Only a process that was not found at all returns ProcessNotFound. If the process was
            // found but its handle could not be taken, tracking still goes ahead with a null exit
            // code.
            if (process == null)
                return ExitCode.ProcessNotFound;
            // Failing to send the event does not change the result; Run still returns Success
            // after saving the event copy.
            if (!TrackUpdateEnd(exitCode))
            {
                _logger.Info("Failed to track update end event. Copying the unsent event to the unsent events folder.");
                _fileUtils.TryCopyUnsentEvent(_programOptions.PostponedEventPath, _programOptions.UnsentEventsFolderPath);
            }

            return ExitCode.Success;
        }

        public void Dispose()
        {
            _logger?.Dispose();
        }

        private void TryWaitForUpdateProcessToComplete(out Process process, out int? exitCode)
        {
            exitCode = null;
            process = _processHelper.GetProcessByMainModulePath(_programOptions.ExecutablePath,
                TimeSpan.FromMilliseconds(200), TimeSpan.FromSeconds(60));
            if (!_processHelper.TryGetSafeHandle(process, out SafeHandle handle))
            {
                _logger.Error("Could not find the process to track: " + _programOptions.ExecutablePath);
                return;
            }

            // The handle is held open through WaitForExit and the exit-code read, and released
            // only afterwards.
            using (handle)
            {
                // Announces on standard output that the process was found before blocking on its
                // exit.
                _standardOutputMessenger.ReportProcessFound();
                _logger.Debug("Waiting for the update process to complete...");
                process.WaitForExit();
                exitCode = _processHelper.TryGetExitCode(process);
                _logger.Info($"Update process terminated with exit code: {exitCode}");
            }
        }

        /// <summary>
        /// Updates the registry statistics first, then starts the asynchronous send. It blocks for
        /// up to 30 seconds on a reset event that the TrackingCompleted handler sets, and returns
        /// true only if that happens in time.
        /// </summary>
        private bool TrackUpdateEnd(int? exitCode)
        {
            using (var tracker = _mixpanelEventTrackerFactory.CreateUnsentEventsTracker(_programOptions.UnsentEventsFolderPath, _logger))
            using (var resetEvent = new ManualResetEventSlim())
            {
                tracker.EventTrackerEnabled = true;

                var weeklyStatsAgent = new WeeklyUpdateStatsLite(_logger);
                weeklyStatsAgent.TrackAttemptEnd(exitCode == 0);
                var additionalProperties = GetAdditionalProperties(exitCode);

                // Declared as null first so the lambda can refer to itself and unsubscribe when it
                // runs.
                EventHandler handler = null;
                handler = (sender, args) =>
                {
                    tracker.TrackingCompleted -= handler;
                    resetEvent.Set();
                };

                tracker.TrackingCompleted += handler;
                tracker.TrackUnsentEventsAsync(_programOptions.PostponedEventPath, additionalProperties);

                if (resetEvent.Wait(TimeSpan.FromSeconds(30)))
                {
                    _logger.Info("Tracking completed successfully");
                    return true;
                }

                _logger.Warn("Failed to complete tracking within given timeout");
                // On timeout the handler is invoked directly to unsubscribe it, so a late
                // TrackingCompleted cannot reach the reset event after the using block disposes
                // it.
                handler(null, EventArgs.Empty);
                return false;
            }
        }

        /// <summary>
        /// Example: an exit code of 0 gives {"Exit Code": 0}, while null gives {"Exit Code
        /// Unavailable": true}.
        /// </summary>
        private static Dictionary<string, object> GetAdditionalProperties(int? exitCode)
        {
            var additionalProperties = new Dictionary<string, object>();
            if (exitCode != null)
                additionalProperties["Exit Code"] = exitCode.Value;
            else
                additionalProperties["Exit Code Unavailable"] = true;
            return additionalProperties;
        }

        /// <summary>
        /// _logger may still be null if the exception happens before Create assigns it; either way
        /// the process exits with UnhandledException.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            _logger?.Fatal(args.ExceptionObject as Exception, "Unhandled exception in UpdateTrackerRunner");
            Environment.Exit((int)ExitCode.UnhandledException);
        }
    }

    /// <summary>
    /// Records the end of an update attempt in a writable key under HKEY_LOCAL_MACHINE.
    /// </summary>
    public class WeeklyUpdateStatsLite
    {
        private readonly Dalrotia.Common.Mixpanel.Logging.ILogger _logger;

        public WeeklyUpdateStatsLite(Dalrotia.Common.Mixpanel.Logging.ILogger logger)
        {
            _logger = logger;
        }
        public void TrackAttemptEnd(bool attemptSucceeded)
        {
            try
            {
                using (var updateKey = Registry.LocalMachine.OpenSubKey("Software\\Dalrotia\\Security\\Update", true))
                {
                    if (updateKey == null)
                    {
                        _logger.Error($"Failed to track update attempt end: Update key is not found");
                        return;
                    }

                    // The start marker is removed on success and on failure alike; passing false
                    // means a missing value is ignored rather than throwing.
                    updateKey.DeleteValue("SpotlightUpdaterAttemptStarted", false);
                    
                    if (attemptSucceeded)
                        return;

                    // On failure the counter defaults to 0 when absent, so the first failure
                    // writes 1 and a stored 2 becomes 3. NewVersion is then copied to
                    // AttemptedUpdateVersion, or an empty string if NewVersion is absent.
                    var failures = (int)updateKey.GetValue("SpotlightUpdaterFailures", 0);
                    updateKey.SetValue("SpotlightUpdaterFailures", failures + 1, RegistryValueKind.DWord);
                    var version = updateKey.GetValue("NewVersion", string.Empty);
                    updateKey.SetValue("AttemptedUpdateVersion", version, RegistryValueKind.String);
                }
            }
            catch (Exception e)
            {
                // Any exception is logged and swallowed, so a registry problem does not stop the
                // event from being sent.
                _logger.Error(e, $"Failed to track update attempt end");
            }
        }
    }
}
