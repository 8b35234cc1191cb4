/*
 * Adapts the SDK scanner to IScannerApi: each public call runs its work through _epSdkApi.Invoke
 * and returns a Result holding either the value or an EpSdkError. The SDK scanner is built on
 * first use from the shared SDK client. At that point its six events are wired to this class's
 * events, with SDK argument types mapped to the plugin's own types. Configuration crosses in both
 * directions through two mirror mapping methods, so a field added to one must be added to the
 * other. Every public method reaches the scanner through ScannerInstance, which turns a failed
 * creation into NotConnectedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Scanner;
using Dalrotia.Functional;
using Serilog;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Rtp;

namespace Dalrotia.Spotlight.Service.Plugin.EndpointProtectionLegacy
{
    internal sealed class ScannerApi : IScannerApi
    {
        readonly ILogger _logger = LoggerFactory.GetLogger<ScannerApi>();

        private readonly IEpSdkApi _epSdkApi;
        private readonly IEpSdkClient _epSdkClient;
        /// <summary>
        /// Built on the first read of ScannerInstance, not in the constructor; when creation fails
        /// it holds null, and Lazy keeps that null for all later reads.
        /// </summary>
        private readonly Lazy<EndpointProtection.IScanner> _scanner;

        public event EventHandler<ScanStatus> StatusChanged;
        public event EventHandler<ulong> TotalAmountOfFilesToBeScannedCalculated;
        public event EventHandler<string> CurrentScannedFileChanged;
        public event EventHandler<FileItem> FileScanFinished;
        public event EventHandler<RemediationItem> RemediationFinished;
        public event EventHandler<ScanStatistic> ScanSessionFinished;

        public ScannerApi(IEpSdkApi epSdkApi, IEpSdkClient epSdkClient)
        {
            _epSdkApi = epSdkApi;
            _epSdkClient = epSdkClient;
            // The factory collapses the Result: a created scanner is stored as is, while an error
            // is logged and becomes null, so callers only see the failure through ScannerInstance.
            _scanner = new Lazy<EndpointProtection.IScanner>(() => CreateScannerInstance()
                .Match(
                    instance => instance,
                    error =>
                    {
                        error.Log(_logger, "Failed to create Scanner instance.");
                        return null;
                    }
                ));
        }

        public Result<ScanConfiguration, EpSdkError> GetDefaultConfiguration()
        {
            // Reads the SDK defaults and copies them into a plugin ScanConfiguration; if nothing
            // has touched the scanner yet, this call creates it first.
            return _epSdkApi.Invoke(() => ToScanConfiguration(ScannerInstance.DefaultConfiguration));
        }

        public Result<bool, EpSdkError> StartCustomized(List<PredefinedScans> predefinedScans, List<string> paths, ScanConfiguration scanConfiguration)
        {
            return _epSdkApi.Invoke(() =>
            {
                // An enum-to-enum cast keeps the underlying number, not the name, so a plugin
                // value of 3 becomes the SDK member whose value is 3; both enums must keep
                // matching numbers. A null list makes Select throw ArgumentNullException.
                var sdkPredefinedScans = predefinedScans.Select(x => (EndpointProtection.PredefinedScans) x).ToList();
                ScannerInstance.StartCustomized(sdkPredefinedScans, paths, ToSdkScanConfiguration(scanConfiguration));
                // True only means StartCustomized returned without throwing; progress and results
                // are reported through the forwarded events, not through this value.
                return true;
            });
        }

        public Result<bool, EpSdkError> Stop()
        {
            return _epSdkApi.Invoke(() =>
            {
                ScannerInstance.Stop();
                return true;
            });
        }

        public void Dispose()
        {
            // Dispose returns nothing, so the Result of Invoke is dropped; the SDK scanner is
            // disposed only if it implements IDisposable.
            _epSdkApi.Invoke(() =>
            {
                (ScannerInstance as IDisposable)?.Dispose();
                return true;
            });
        }

        private Result<EndpointProtection.IScanner, EpSdkError> CreateScannerInstance()
        {
            return _epSdkApi.Invoke(() =>
            {
                // The shared client is cast to the concrete EppClient that the SDK constructor
                // needs; any other IEpSdkClient implementation throws InvalidCastException here.
                var instance = new EndpointProtection.Scanner((EndpointProtection.EppClient) _epSdkClient);
                // Each handler reads this class's event when it is raised, so subscribers added
                // after creation still receive events; the SDK's sender is passed on unchanged
                // instead of this adapter.
                instance.StatusChanged += (sender, args) => StatusChanged?.Invoke(sender, (ScanStatus)args);
                instance.TotalAmountOfFilesToBeScannedCalculated += (sender, args) => TotalAmountOfFilesToBeScannedCalculated?.Invoke(sender, args);
                instance.CurrentScannedFileChanged += (sender, args) => CurrentScannedFileChanged?.Invoke(sender, args);
                // Three events convert their argument into a plugin type; the other three pass
                // values through, and StatusChanged only re-casts the enum by number.
                instance.FileScanFinished += (sender, args) => FileScanFinished?.Invoke(sender, ToFileItem(args));
                instance.RemediationFinished += (sender, args) => RemediationFinished?.Invoke(sender, ToRemediationItem(args));
                instance.ScanSessionFinished += (sender, args) => ScanSessionFinished?.Invoke(sender, ToScanStatistic(args));
                return (EndpointProtection.IScanner) instance;
            });
        }

        /// <summary>
        /// The single gate for every public call: the first read creates the scanner, and a null
        /// result raises NotConnectedException inside the caller's Invoke lambda.
        /// </summary>
        private EndpointProtection.IScanner ScannerInstance =>
            _scanner.Value ?? throw new NotConnectedException();

        /// <summary>
        /// Copies field by field from SDK to plugin; enum fields convert by numeric value, and the
        /// excluded archive types become a new list, with Select throwing if the SDK list is null.
        /// </summary>
        private ScanConfiguration ToScanConfiguration(EndpointProtection.ScanConfiguration sdkScanConfiguration)
        {
            return new ScanConfiguration
            {
                IsArchiveScanEnabled = sdkScanConfiguration.IsArchiveScanEnabled,
                ArchiveMaxSize = sdkScanConfiguration.ArchiveMaxSize,
                ArchiveTotalMaxSize = sdkScanConfiguration.ArchiveTotalMaxSize,
                ArchiveMaxRecursion = sdkScanConfiguration.ArchiveMaxRecursion,
                ArchiveMaxRatio = sdkScanConfiguration.ArchiveMaxRatio,
                ArchiveMaxCount = sdkScanConfiguration.ArchiveMaxCount,
                FileScanType = (FileScanType)sdkScanConfiguration.FileScanType,
                HeuristicsLevel = (HeuristicsLevel)sdkScanConfiguration.HeuristicsLevel,
                ArchiveScanMode = (ArchiveScanMode)sdkScanConfiguration.ArchiveScanMode,
                ExcludedArchiveTypes = sdkScanConfiguration.ExcludedArchiveTypes.Select(x => (ArchiveTypes) x).ToList(),
                IsProtectionCloudScanEnabled = sdkScanConfiguration.IsProtectionCloudScanEnabled,
                IsEngineRepairEnabled = sdkScanConfiguration.IsEngineRepairEnabled,
                DeleteInfectedFile = sdkScanConfiguration.DeleteInfectedFile,
                QuarantineInfectedFileBeforeDeletion = sdkScanConfiguration.QuarantineInfectedFileBeforeDeletion,
                PerformSystemCleanupBeforeRemediation = sdkScanConfiguration.PerformSystemCleanupBeforeRemediation,
                IsUrlCloudScanEnabled = sdkScanConfiguration.IsUrlCloudScanEnabled,
            };
        }

        /// <summary>
        /// The inverse of ToScanConfiguration, field for field, so a round trip keeps every copied
        /// field; keep the two field lists in step.
        /// </summary>
        private EndpointProtection.ScanConfiguration ToSdkScanConfiguration(ScanConfiguration scanConfiguration)
        {
            return new EndpointProtection.ScanConfiguration
            {
                IsArchiveScanEnabled = scanConfiguration.IsArchiveScanEnabled,
                ArchiveMaxSize = scanConfiguration.ArchiveMaxSize,
                ArchiveTotalMaxSize = scanConfiguration.ArchiveTotalMaxSize,
                ArchiveMaxRecursion = scanConfiguration.ArchiveMaxRecursion,
                ArchiveMaxRatio = scanConfiguration.ArchiveMaxRatio,
                ArchiveMaxCount = scanConfiguration.ArchiveMaxCount,
                FileScanType = (EndpointProtection.FileScanType)scanConfiguration.FileScanType,
                HeuristicsLevel = (EndpointProtection.HeuristicsLevel)scanConfiguration.HeuristicsLevel,
                ArchiveScanMode = (EndpointProtection.ArchiveScanMode)scanConfiguration.ArchiveScanMode,
                ExcludedArchiveTypes = scanConfiguration.ExcludedArchiveTypes.Select(x => (EndpointProtection.ArchiveTypes)x).ToList(),
                IsProtectionCloudScanEnabled = scanConfiguration.IsProtectionCloudScanEnabled,
                IsEngineRepairEnabled = scanConfiguration.IsEngineRepairEnabled,
                DeleteInfectedFile = scanConfiguration.DeleteInfectedFile,
                QuarantineInfectedFileBeforeDeletion = scanConfiguration.QuarantineInfectedFileBeforeDeletion,
                PerformSystemCleanupBeforeRemediation = scanConfiguration.PerformSystemCleanupBeforeRemediation,
                IsUrlCloudScanEnabled = scanConfiguration.IsUrlCloudScanEnabled,
            };
        }

        /// <summary>
        /// ScanResult converts by numeric value; only the result and the path are carried over.
        /// </summary>
        private FileItem ToFileItem(EndpointProtection.FileItem sdkFileItem)
        {
            return new FileItem
            {
                ScanResult = (FileScanResult)sdkFileItem.ScanResult,
                FilePath = sdkFileItem.FilePath,
            };
        }

        /// <summary>
        /// A plain property copy with no conversion, built once for every RemediationFinished
        /// event.
        /// </summary>
        private RemediationItem ToRemediationItem(EndpointProtection.RemediationItem sdkRemediationItem)
        {
            return new RemediationItem
            {
                FilePath = sdkRemediationItem.FilePath,
                MalwareName = sdkRemediationItem.MalwareName,
                QuarantineGroupId = sdkRemediationItem.QuarantineGroupId,
                IsGeneric = sdkRemediationItem.IsGeneric,
                Success = sdkRemediationItem.Success,
                RescueMediumNeeded = sdkRemediationItem.RescueMediumNeeded,
                RebootNeeded = sdkRemediationItem.RebootNeeded,
                IsRestartOfRemediationAfterRebootNeeded = sdkRemediationItem.IsRestartOfRemediationAfterRebootNeeded,
                ConfigWasChanged = sdkRemediationItem.ConfigWasChanged,
            };
        }

        /// <summary>
        /// Counts copy straight across; EndScanStatus uses the same numeric enum conversion as
        /// StatusChanged.
        /// </summary>
        private ScanStatistic ToScanStatistic(EndpointProtection.ScanStatistic sdkScanStatistic)
        {
            return new ScanStatistic
            {
                TotalAmountOfFilesToBeScanned = sdkScanStatistic.TotalAmountOfFilesToBeScanned,
                ScannedFilesCount = sdkScanStatistic.ScannedFilesCount,
                CleanFilesCount = sdkScanStatistic.CleanFilesCount,
                DetectedFilesCount = sdkScanStatistic.DetectedFilesCount,
                ExcludedFilesCount = sdkScanStatistic.ExcludedFilesCount,
                ScanErrorFilesCount = sdkScanStatistic.ScanErrorFilesCount,
                RepairedEngineFilesCount = sdkScanStatistic.RepairedEngineFilesCount,
                RemediationSuccessCount = sdkScanStatistic.RemediationSuccessCount,
                RemediationFailedCount = sdkScanStatistic.RemediationFailedCount,
                IsRebootNeeded = sdkScanStatistic.IsRebootNeeded,
                IsRestartOfRemediationAfterRebootNeeded = sdkScanStatistic.IsRestartOfRemediationAfterRebootNeeded,
                IsRescueMediumNeeded = sdkScanStatistic.IsRescueMediumNeeded,
                EndScanStatus = (ScanStatus)sdkScanStatistic.EndScanStatus,
            };
        }
    }
}
