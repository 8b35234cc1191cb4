/*
 * Reports startup entries by having the installed System Speedup application write its scan to a
 * temporary results file and then parsing that file. Each line is split on semicolons into id,
 * title, icon, current state, new state and kind. Each parsed line raises OnItemFound, with the
 * states and kind converted to the common startup-entry enums. When the application is not
 * installed, nothing is reported. A busy flag rejects overlapping scans on one instance, and
 * errors are logged through Log rather than thrown.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Startup.Backend
{
    [ExportEx("Legacy", typeof(IStartupScanner))]
    [TransientReuse]
    public class StartupScannerLegacy : IStartupScanner
    {
        private readonly IDeviceOptimization _deviceOptimization;
        private bool _busy;

        public StartupScannerLegacy(IDeviceOptimization deviceOptimizer)
        {
            _deviceOptimization = deviceOptimizer;
        }

        public event StartupScannerOnItemFoundEventHandler OnItemFound;

        public Action<string, bool> Log { get; set; }

        /// <summary>
        /// Returns false only when busy; otherwise it returns true, including when the application
        /// is missing or the scan threw.
        /// </summary>
        public bool ScanStartupList(int sessionId, CancellationToken cancellationToken, bool safeOnly)
        {
            if (_busy)
            {
                Log?.Invoke("Scan is busy", arg2: true);
                return false;
            }

            _busy = true;

            try
            {
                if (_deviceOptimization.IsInstalled)
                {
                    // A random file name in the user temp folder keeps each scan's results file
                    // separate.
                    var resultsFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                    // A leftover file at that path is removed first so stale lines are not parsed
                    // as this scan's results.
                    if (File.Exists(resultsFile))
                    {
                        Log?.Invoke(string.Concat("Cleaning up results file: ", resultsFile, " [1]"),
                            arg2: false);

                        File.Delete(resultsFile);
                    }

                    Log?.Invoke("Scanning startup entries, results file: " + resultsFile, arg2: false);
                    // Runs the external scan for the session; the results file is read only after
                    // this call returns.
                    _deviceOptimization.ScanStartupEntries(sessionId, resultsFile, cancellationToken);
                    Log?.Invoke("Parsing results file: " + resultsFile, arg2: false);
                    ParseDeviceOptimizationResults(cancellationToken, resultsFile);
                }
            }
            catch (Exception ex)
            {
                Log?.Invoke("Scan startup list error: " + ex.Message, arg2: true);
            }

            _busy = false;
            return true;
        }

        private void ParseDeviceOptimizationResults(CancellationToken cancellationToken, string resultsFile)
        {
            // A missing file or a requested cancellation returns early, so no events are raised
            // and the final delete is skipped.
            if (!File.Exists(resultsFile) || cancellationToken.IsCancellationRequested)
            {
                return;
            }

            var lines = File.ReadAllLines(resultsFile, Encoding.UTF8);
            foreach (var line in lines)
            {
                // Each line has its own try, so a bad line is logged and the remaining lines are
                // still reported.
                try
                {
                    // For example "7;App;app.ico;Enabled;Disabled;RegistryCurrentUserRun" yields
                    // Id "StartupEntry-7", CurrentState Normal, NewState Disabled and Kind
                    // AutoRunCurrent; fields past the sixth are ignored.
                    var values = line.Split(';');
                    // Lines with fewer than six fields, such as blank lines, are skipped without a
                    // log entry.
                    if (values.Length < 6)
                    {
                        continue;
                    }

                    OnItemFound?.Invoke(this, new StartupScannerOnItemFoundEventArgs
                    {
                        Id = "StartupEntry-" + values[0],
                        Title = values[1],
                        Icon = values[2],
                        CurrentState = ConvertToMode(values[3]),
                        NewState = ConvertToMode(values[4]),
                        Kind = ConvertToKind(values[5])
                    });
                }
                catch (Exception ex)
                {
                    Log?.Invoke("Results item parsing error: " + ex.Message, arg2: true);
                }
            }

            Log?.Invoke(string.Concat("Cleaning up results file: ", resultsFile, " [2]"), arg2: false);
            // The file is deleted only after every line has been handled.
            File.Delete(resultsFile);
        }

        private static Common.Interface.Issues.Details.StartupEntryStartMode ConvertToMode(string input)
        {
            // Enum.TryParse is case-sensitive here, so "enabled" gives Unknown; numeric text
            // parses to the matching value, and a number with no named state falls to the default
            // case.
            if (!Enum.TryParse<BootStoreItemState>(input, out var result))
            {
                return Common.Interface.Issues.Details.StartupEntryStartMode.Unknown;
            }

            switch (result)
            {
                case BootStoreItemState.Enabled:
                    return Common.Interface.Issues.Details.StartupEntryStartMode.Normal;

                case BootStoreItemState.Disabled:
                    return Common.Interface.Issues.Details.StartupEntryStartMode.Disabled;

                default:
                    return Common.Interface.Issues.Details.StartupEntryStartMode.Unknown;
            }
        }

        /// <summary>
        /// Uses the same mapping as the integrated scanner: current-user keys give AutoRunCurrent
        /// and local-machine keys give AutoRunAll.
        /// </summary>
        private static Common.Interface.Issues.Details.StartupEntryStartKind ConvertToKind(string input)
        {
            // Text that cannot be parsed falls back to AutoRunAll, the same as the
            // default case.
            if (!Enum.TryParse<BootStoreItemKind>(input, out var result))
            {
                return Common.Interface.Issues.Details.StartupEntryStartKind.AutoRunAll;
            }

            switch (result)
            {
                case BootStoreItemKind.RegistryCurrentUserRun:
                    return Common.Interface.Issues.Details.StartupEntryStartKind.AutoRunCurrent;

                case BootStoreItemKind.RegistryCurrentUserRunOnce:
                    return Common.Interface.Issues.Details.StartupEntryStartKind.AutoRunCurrent;

                case BootStoreItemKind.RegistryLocalMachineRun:
                    return Common.Interface.Issues.Details.StartupEntryStartKind.AutoRunAll;

                case BootStoreItemKind.RegistryLocalMachineRunOnce:
                    return Common.Interface.Issues.Details.StartupEntryStartKind.AutoRunAll;

                case BootStoreItemKind.RegistryLocalMachineRunWow6432Node:
                    return Common.Interface.Issues.Details.StartupEntryStartKind.AutoRunAll;

                case BootStoreItemKind.RegistryLocalMachineRunOnceWow6432Node:
                    return Common.Interface.Issues.Details.StartupEntryStartKind.AutoRunAll;

                default:
                    return Common.Interface.Issues.Details.StartupEntryStartKind.AutoRunAll;
            }
        }
    }
}
