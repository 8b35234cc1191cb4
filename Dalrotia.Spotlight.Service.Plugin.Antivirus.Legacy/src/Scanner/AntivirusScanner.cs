/*
 * Starts legacy antivirus scans by launching an external scanner process and reports completion
 * through an event. StartScan picks a profiled scan when profiles are given, resolving the first
 * one to a profile path. Otherwise it writes a temporary profile from the requested locations and
 * deletes it once the start attempt returns. Both routes meet in StartScanUsingLukeFilewalker,
 * which launches the process and waits up to ten seconds; if the process is still running, a
 * background task takes over the wait and raises ScanFinished when it exits. Success yields one
 * constant session id and failure an empty string, while stopping and status queries throw
 * NotSupportedException.
 */
using System;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
using Dalrotia.Spotlight.Common.Telemetry;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Legacy.Scanner
{
    public class AntivirusScanner : Common.IAntivirusScanner
    {
        /// <summary>
        /// Returned as the session id for every successful start, so the id does not tell two scans
        /// apart.
        /// </summary>
        private const string DefaultLegacyAVSessionId = "LukeFilewalker";
        private readonly ILukeFilewalker _lukeFilewalker;
        private readonly ITelemetryServiceHost _telemetryService;
        private readonly ICustomScanConfig _customScanConfig;
        private readonly IFileSystemBackend _fileSystemBackend;
        private readonly ILogger _logger = LoggerFactory.GetLogger<AntivirusScanner>(Component.Service);

        public AntivirusScanner(
            ILukeFilewalker lukeFilewalker,
            ITelemetryServiceHost telemetryService,
            ICustomScanConfig customScanConfig,
            IFileSystemBackend fileSystemBackend)
        {
            _lukeFilewalker = lukeFilewalker;
            _telemetryService = telemetryService;
            _customScanConfig = customScanConfig;
            _fileSystemBackend = fileSystemBackend;
        }

        public event EventHandler<AntivirusScanProgressEventArgs> ScanProgress;
        public event EventHandler<AntivirusScanFinishedEventArgs> ScanFinished;

        /// <summary>
        /// Callers always get NotSupportedException, so a running scan cannot be stopped through
        /// this class.
        /// </summary>
        public bool StopScan(AntivirusScanArgs args) => throw new NotSupportedException();

        public string StartScan(AntivirusScanArgs args)
        {
            if (IsProfiledScan(args))
            {
                return StartProfiledScan(args);
            }

            return StartCustomScan(args);
        }

        public ScanStatusResponse GetScanStatus(AntivirusScanStatusArgs args) => throw new NotSupportedException();

        private bool IsProfiledScan(AntivirusScanArgs args)
        {
            // Null or empty Profiles, for example an empty array, sends the request to the custom
            // scan built from Locations.
            return args.Profiles != null && args.Profiles.Length > 0;
        }

        private string StartProfiledScan(AntivirusScanArgs args)
        {
            // Only the first profile is scanned; any further entries are ignored.
            var profile = args.Profiles[0];
            _logger.Debug("StartProfiledScan {ArgProfile}", profile);
            try
            {
                var profilePath = Common.AntivirusProfiles.GetProfileFullPath(profile);

                return StartScanUsingLukeFilewalker(profilePath, args.RunScanSilent);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Failed to start av scan with profile {ArgProfile}", profile);
            }

            // Reached only when resolving the path or starting the scan failed; the empty string
            // tells the caller of StartScan that no scan runs.
            return string.Empty;
        }

        private string StartCustomScan(AntivirusScanArgs args)
        {
            // Exceptions from Create are outside the try below and reach the caller of StartScan.
            var path = _customScanConfig.Create(args.Locations);
            if (string.IsNullOrEmpty(path))
            {
                _logger.Error("StartCustomScan failed to create temp profile");
                return string.Empty;
            }

            _logger.Debug("StartCustomScan based on profile {Path}", path);
            try
            {
                return StartScanUsingLukeFilewalker(path, args.RunScanSilent);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Failed to start custom av scan based on profile {Path}", path);
            }
            finally
            {
                // Runs after StartScanUsingLukeFilewalker returns, which includes its start-up
                // wait of up to ten seconds, so the temporary profile is removed whether the start
                // worked or threw.
                _fileSystemBackend.DeleteFile(path);
            }

            return string.Empty;
        }

        private string StartScanUsingLukeFilewalker(string profilePath, bool runSilent)
        {
            // A negative pid means the scanner could not be launched; waiting and events are
            // skipped and an empty string comes back.
            var pid = _lukeFilewalker.StartLukeFilewalker(profilePath, runSilent);
            _logger.Verbose("Luke Filewalker started with pid {ProcessId}", pid);

            if (pid >= 0)
            {
                // the process must still be running after the start-up period
                if (!_lukeFilewalker.WaitForLukeFilewalker(pid, TimeSpan.FromSeconds(10)))
                {
                    // StartScan returns at once while this task waits without limit. ScanFinished
                    // comes after the try/catch, so it is raised even when waiting throws, and
                    // always with Progress 100 and no last scanned item.
                    Task.Run(() =>
                    {
                        try
                        {
                            // wait for the process to finish
                            _lukeFilewalker.WaitForLukeFilewalker(pid, TimeSpan.MaxValue);

                            _logger.Verbose("Luke Filewalker with pid {ProcessId} finished", pid);
                        }
                        catch (Exception ex)
                        {
                            _logger.Error(ex, "Error waiting for Luke Filewalker with pid {ProcessId}", pid);
                        }

                        // Raise events
                        ScanFinished?.Invoke(
                            this,
                            new AntivirusScanFinishedEventArgs
                            {
                                State = new AntivirusScanState
                                {
                                    Progress = 100d,
                                    LastScanned = string.Empty
                                }
                            }
                        );
                    });
                }
                else
                {
                    // The process exited within ten seconds, for example after three, so the wait
                    // returned true and the start counts as failed.
                    _logger.Verbose("Luke Filewalker with pid {ProcessId} was not successful started", pid);
                    pid = -1;
                }
            }

            return pid >= 0 ? DefaultLegacyAVSessionId : string.Empty;
        }
    }
}
