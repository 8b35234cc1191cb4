/*
 * Locates an external device-optimization executable through a registry install path and runs it
 * as a hidden child process. The constructor reads the install folder once, falling back to a
 * fixed default path, and fixes FileName from it. IsInstalled and Version check the disk again on
 * every read. ScanStartupEntries builds a command line and passes it to RunProcessAndWait, which
 * polls the child until it exits, a one-minute budget runs out or cancellation is requested.
 */
using DryIocAttributes;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Startup.Backend
{
    public interface IDeviceOptimization
    {
        /// <summary>
        /// Indicates if Device optimization is installed
        /// </summary>
        bool IsInstalled { get; }

        string Version { get; }

        string FileName { get; }

        /// <summary>
        /// Runs the Device optimization process
        /// </summary>
        /// <param name="sessionId">Session identifier passed to the process</param>
        /// <param name="resultsFile">complete path to results file</param>
        void ScanStartupEntries(int sessionId, string resultsFile, CancellationToken cancellationToken);
    }

    [ExportEx(typeof(IDeviceOptimization))]
    public class DeviceOptimization : IDeviceOptimization
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<DeviceOptimization>(default(Component));

        public DeviceOptimization(IRegistry registry)
        {
            // The third argument is the default folder returned when the registry value cannot be
            // read.
            var deviceOptimizationPath = registry.GetStringValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Dalrotia\\Speedup\\General", "Path", "C:\\Program Files (x86)\\Dalrotia\\System Speedup", false);
            FileName = Path.Combine(deviceOptimizationPath, "Dalrotia.SystemSpeedup.Core.DeviceOptimization.exe");
        }

        public bool IsInstalled => File.Exists(FileName);

        /// <summary>
        /// Returns an empty string when the executable is absent, so version info is only read from
        /// a file that exists.
        /// </summary>
        public string Version => !IsInstalled ? string.Empty : FileVersionInfo.GetVersionInfo(FileName).ProductVersion;

        public string FileName { get; }

        public void ScanStartupEntries(int sessionId, string resultsFile, CancellationToken cancellationToken)
        {
            // The results path is quoted so a path with spaces stays one argument; the session id
            // follows it unquoted.
            RunProcessAndWait(FileName, $"ScanStartupEntries \"{resultsFile}\" {sessionId}", cancellationToken);
        }

        private void RunProcessAndWait(string fileName, string arguments, CancellationToken cancellationToken)
        {
            _logger.Verbose("Starting process {FileName} with args {Arguments}", fileName, arguments);
            var process = Process.Start(new ProcessStartInfo
            {
                FileName = fileName,
                Arguments = arguments,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden
            });

            // Process.Start can return null when no new process was started; in that case nothing
            // is awaited.
            if (process == null)
            {
                _logger.Warning("Cannot start process {FileName}", fileName);
                return;
            }

            try
            {

                // The budget is in milliseconds and drops by 250 per poll, so it allows 60000 /
                // 250 = 240 polls, about one minute.
                var timeout = 60000;
                while (!process.WaitForExit(250))
                {
                    timeout -= 250;
                    if (timeout <= 0)
                    {
                        // On timeout the loop ends without killing the child, so it may still be
                        // running when this method returns.
                        _logger.Warning("Timeout while waiting for process {FileName} finished", fileName);
                        break;
                    }
                    // Cancellation is only checked between polls, so a kill can come up to about
                    // 250 ms after the request.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        _logger.Verbose("Cancelling, stopping process {FileName}", fileName);
                        process.Kill();
                        break;
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors, including a failing Kill, are logged and not rethrown, so the caller
                // cannot tell a failed run from a successful one.
                _logger.Warning(ex, "Error running process {FileName}", fileName);
            }
        }
    }
}
