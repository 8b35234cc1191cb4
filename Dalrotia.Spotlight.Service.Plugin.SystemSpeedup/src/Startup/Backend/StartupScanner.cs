/*
 * Finds registry startup entries that an optimization would change and raises OnItemFound for each
 * one. A scan first asks the boot scan service to analyze the session and blocks on an event until
 * the Finished callback fires. It then reads every registry item from the boot store. It skips
 * items whose original and optimized states match and, when safeOnly is set, items that are not
 * safe. Item states and kinds are translated into the common startup-entry enums. A busy flag
 * turns away a second scan on the same instance while one is running.
 */
using System;
using System.Threading;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Startup.Backend
{
    [ExportEx("Integrated", typeof(IStartupScanner))]
    [TransientReuse]
    public sealed class StartupScanner : IStartupScanner, IDisposable
    {
        private readonly IBootScanServiceHost _bootScanService;
        private readonly IBootStoreServiceHost _bootStoreService;
        /// <summary>
        /// Starts unsignalled so WaitOne blocks until Finished fires; as an auto-reset event it
        /// drops back to unsignalled after releasing the wait, ready for the next scan.
        /// </summary>
        private readonly AutoResetEvent _scanFinished = new AutoResetEvent(initialState: false);
        /// <summary>
        /// True for the length of a scan; it is cleared after the try/catch whether or not the scan
        /// threw.
        /// </summary>
        private bool _busy;

        public StartupScanner(IBootScanServiceHost bootScanService, IBootStoreServiceHost bootStoreService)
        {
            _bootScanService = bootScanService;
            _bootStoreService = bootStoreService;
        }

        public event StartupScannerOnItemFoundEventHandler OnItemFound;

        /// <summary>
        /// Receives a message and a flag that is true for errors.
        /// </summary>
        public Action<string, bool> Log { get; set; }

        /// <summary>
        /// Returns false only when a scan is already running; errors are logged and the call still
        /// returns true.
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
                // Subscribing before Analyze means a Finished event raised during that call still
                // reaches the handler; otherwise WaitOne would never be released.
                _bootScanService.Finished += BootScanServiceOnOnFinished;
                _bootScanService.Analyze(new BootScanAnalyzeArgs
                {
                    SessionId = sessionId
                });

                // Waits with no timeout and does not watch cancellationToken, so a cancellation is
                // seen only after the analysis finishes.
                _scanFinished.WaitOne();

                // A cancelled scan reports nothing but still clears _busy and returns true.
                if (!cancellationToken.IsCancellationRequested)
                {
                    var getItemsResult = _bootStoreService.GetItems(new BootStoreGetItemsArgs
                    {
                        Location = BootStoreLocation.Registry
                    });

                    foreach (var itemId in getItemsResult.ItemIds)
                    {
                        var item = _bootStoreService.GetItem(new BootStoreGetDeleteArgs
                        {
                            Location = BootStoreLocation.Registry,
                            ItemId = itemId
                        }).Item;

                        // Entries that the optimization would leave unchanged are not reported.
                        if (item.OriginalState == item.OptimizedState)
                        {
                            continue;
                        }

                        if (safeOnly && !item.IsSafe())
                        {
                            continue;
                        }

                        OnItemFound?.Invoke(this, new StartupScannerOnItemFoundEventArgs
                        {
                            Id = item.Id.ToString(),
                            Title = item.Title,
                            Icon = item.TargetIcon,
                            CurrentState = ConvertToMode(item.OriginalState),
                            NewState = ConvertToMode(item.OptimizedState),
                            Kind = ConvertToKind(item.Kind)
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Log?.Invoke("Scan startup list error: " + ex.Message, arg2: true);
            }

            _busy = false;
            return true;
        }

        public void Dispose()
        {
            _scanFinished.Dispose();
        }

        private void BootScanServiceOnOnFinished(bool cancelled)
        {
            // Unsubscribes itself so handlers do not pile up across repeated scans on this
            // instance.
            _bootScanService.Finished -= BootScanServiceOnOnFinished;
            _scanFinished.Set();
        }

        /// <summary>
        /// Enabled maps to Normal and Disabled to Disabled; any other state becomes Unknown.
        /// </summary>
        private static Common.Interface.Issues.Details.StartupEntryStartMode ConvertToMode(
            BootStoreItemState itemState)
        {
            switch (itemState)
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
        /// Current-user Run and RunOnce keys map to AutoRunCurrent; every local-machine key,
        /// including the Wow6432Node variants, maps to AutoRunAll.
        /// </summary>
        private static Common.Interface.Issues.Details.StartupEntryStartKind ConvertToKind(BootStoreItemKind itemKind)
        {
            switch (itemKind)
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

                // Unrecognised kinds fall back to AutoRunAll rather than failing.
                default:
                    return Common.Interface.Issues.Details.StartupEntryStartKind.AutoRunAll;
            }
        }
    }
}
