/*
 * Builds the scanner configuration for an on-demand scan. It starts from the SDK's default
 * configuration, or a hard-coded fallback when that call fails, and layers the per-scan
 * remediation flags and user settings from the "VirusScanSettings" provider on top. Exclusions for
 * mailbox and disk-image archive formats are then added or removed according to two settings, and
 * the archive scan mode becomes ScanWithExclusions if the exclusion list changed. The scanner API
 * instance is created once per storage object from the injected factory.
 */
using System.Collections.Generic;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Scanner;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Common;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EpScanner
{
    [TransientReuse]
    [ExportEx(typeof(IScanConfigurationStorage))]
    internal class ScanConfigurationStorage : IScanConfigurationStorage
    {
        /// <summary>
        /// Together with DiskImageArchiveTypes this covers exactly the ten entries of
        /// DefaultExcludedArchiveTypes, which the fallback excludes by default.
        /// </summary>
        private static readonly ArchiveTypes[] MailboxArchiveTypes =
            {
                ArchiveTypes.EmlArchive,
                ArchiveTypes.FypArchive,
                ArchiveTypes.ThmArchive,
                ArchiveTypes.PstArchive,
                ArchiveTypes.MboxArchive,
                ArchiveTypes.WabArchive,
                ArchiveTypes.DbxArchive,
                ArchiveTypes.MsgArchive,
            };

        private static readonly ArchiveTypes[] DiskImageArchiveTypes =
            {
                ArchiveTypes.BinArchive,
                ArchiveTypes.VhdArchive
            };

        /// <summary>
        /// Copied into a new List for every fallback configuration, so exclusion edits in
        /// BuildConfiguration never touch this shared array.
        /// </summary>
        private static readonly IEnumerable<ArchiveTypes> DefaultExcludedArchiveTypes = new[]
            {
                ArchiveTypes.BinArchive,
                ArchiveTypes.VhdArchive,
                ArchiveTypes.EmlArchive,
                ArchiveTypes.FypArchive,
                ArchiveTypes.ThmArchive,
                ArchiveTypes.PstArchive,
                ArchiveTypes.MboxArchive,
                ArchiveTypes.WabArchive,
                ArchiveTypes.DbxArchive,
                ArchiveTypes.MsgArchive
            };

        private readonly ILogger _logger = LoggerFactory.GetLogger<ScanConfigurationStorage>(Component.Antivirus);
        private readonly ISettingsServiceHost _settings;
        private readonly IScannerApi _scanner;

        public ScanConfigurationStorage(ISettingsServiceHost settingsService, IEpSdkScannerApiFactory epSdkScannerApiFactory)
        {
            _settings = settingsService;
            _scanner = epSdkScannerApiFactory.Create();
        }

        /// <summary>
        /// Evaluated on every read and calls the SDK each time. On failure it logs and returns a
        /// fallback with archive scanning on, recursion depth 20 and all ten default exclusions.
        /// </summary>
        public ScanConfiguration DefaultConfiguration => _scanner.GetDefaultConfiguration().Match(configuration => configuration, error =>
        {
            error.Log(_logger, "Failed to get default scan configuration.");
            return new ScanConfiguration
            {
                FileScanType = FileScanType.Automatic,
                IsArchiveScanEnabled = true,
                ArchiveScanMode = ArchiveScanMode.ScanWithoutExclusions,
                ArchiveMaxRecursion = 20,
                ExcludedArchiveTypes = new List<ArchiveTypes>(DefaultExcludedArchiveTypes)
            };
        });

        public virtual ScanConfiguration BuildConfiguration(EndpointProtectionScanArgs currentScanParameters)
        {
            // Read into a local once, because reading the property again would fetch a fresh
            // configuration without the edits below.
            var scanConfiguration = DefaultConfiguration;
            scanConfiguration.IsEngineRepairEnabled = currentScanParameters.EngineRepair;
            scanConfiguration.DeleteInfectedFile = currentScanParameters.DeleteInfectedFile;
            scanConfiguration.QuarantineInfectedFileBeforeDeletion = currentScanParameters.QuarantineInfectedFileBeforeDeletion;
            scanConfiguration.PerformSystemCleanupBeforeRemediation = currentScanParameters.PerformSystemCleanupBeforeRemediation;

            // A true setting forces every file to be scanned; false leaves the SDK to choose which
            // files to scan.
            scanConfiguration.FileScanType = GetOnDemandScanSetting<bool>("OnDemandScanAllFiles") ?
                FileScanType.ScanAllFiles :
                FileScanType.Automatic;
            scanConfiguration.IsArchiveScanEnabled = GetOnDemandScanSetting<bool>("OnDemandScanArchives");
            // The user's recursion limit replaces the default depth, for example the fallback's
            // 20.
            scanConfiguration.ArchiveMaxRecursion = (ulong)GetOnDemandScanSetting<int>("OnDemandScanArchivesRecursionDepthLimit");

            // Exclusions only matter when archive scanning is on and the mode is not
            // ScanAllArchives, so those cases return before any exclusion edits.
            if (!scanConfiguration.IsArchiveScanEnabled || scanConfiguration.ArchiveScanMode == ArchiveScanMode.ScanAllArchives) return scanConfiguration;

            var scanMailboxes = GetOnDemandScanSetting<bool>("OnDemandScanArchivesIncludeMailBoxes");
            var scanDiskImages = GetOnDemandScanSetting<bool>("OnDemandScanArchivesIncludeDiskImages");

            // The non-short-circuit | makes both the mailbox and the disk-image edits run even
            // when the first one already reports a change.
            var scanModeChanged = (scanMailboxes
                    ? RemoveFromExclusions(ref scanConfiguration, MailboxArchiveTypes)
                    : AddToExclusions(ref scanConfiguration, MailboxArchiveTypes))
                | (scanDiskImages
                    ? RemoveFromExclusions(ref scanConfiguration, DiskImageArchiveTypes)
                    : AddToExclusions(ref scanConfiguration, DiskImageArchiveTypes));

            // Example: the fallback excludes all ten types with mode ScanWithoutExclusions;
            // enabling mailboxes removes eight of them, so the mode becomes ScanWithExclusions
            // with only Bin and Vhd excluded.
            if (scanModeChanged)
            {
                scanConfiguration.ArchiveScanMode = ArchiveScanMode.ScanWithExclusions;
            }

            return scanConfiguration;
        }

        /// <summary>
        /// A null list is replaced by a new list of the given types and counts as a change;
        /// otherwise only missing types are added, so repeating the call reports false.
        /// </summary>
        private bool AddToExclusions(ref ScanConfiguration scanConfiguration, ArchiveTypes[] archiveTypes)
        {
            if (scanConfiguration.ExcludedArchiveTypes == null)
            {
                scanConfiguration.ExcludedArchiveTypes = new List<ArchiveTypes>(archiveTypes);
                return true;
            }

            var modificationHappened = false;
            foreach (var archiveType in archiveTypes)
            {
                if (!scanConfiguration.ExcludedArchiveTypes.Contains(archiveType))
                {
                    scanConfiguration.ExcludedArchiveTypes.Add(archiveType);
                    modificationHappened = true;
                }
            }

            return modificationHappened;
        }

        /// <summary>
        /// A null list reports false since there is nothing to remove; otherwise it reports true if
        /// at least one of the given types was present and removed.
        /// </summary>
        private bool RemoveFromExclusions(ref ScanConfiguration scanConfiguration, ArchiveTypes[] archiveTypes)
        {
            if (scanConfiguration.ExcludedArchiveTypes == null) return false;

            var modificationHappened = false;
            foreach (var archiveType in archiveTypes)
            {
                if (scanConfiguration.ExcludedArchiveTypes.Contains(archiveType))
                {
                    scanConfiguration.ExcludedArchiveTypes.Remove(archiveType);
                    modificationHappened = true;
                }
            }

            return modificationHappened;
        }

        /// <summary>
        /// Every on-demand setting is read from the same provider key, with the name selecting the
        /// entry.
        /// </summary>
        private T GetOnDemandScanSetting<T>(string name) => _settings.GetSetting<T>(
            new GetSettingArgs
            {
                SettingsProviderKey = "VirusScanSettings",
                Name = name
            }).Value;
    }
}
