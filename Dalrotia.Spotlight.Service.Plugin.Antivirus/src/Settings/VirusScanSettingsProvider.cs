/*
 * Exposes the on-demand virus scan settings through the shared settings-provider base class, with
 * their defaults taken from the scan SDK's default configuration. The static SettingsMap holds
 * fallback defaults. The constructor passes that map to the base class and then overwrites every
 * default except the USB notifier one from the SDK's ScanConfiguration. Reads and writes go to the
 * base class, except the USB notifier flag, which goes to the system-events API and is never kept
 * in the map. SDK failures for that flag are logged and returned as false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Settings;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Scanner;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.Settings;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EpScanner;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Settings
{
    [ExportEx("VirusScanSettings", typeof(ISettingsProvider))]
    class VirusScanSettingsProvider : SettingsProviderBase
    {
        /// <summary>
        /// Mail container formats: if any of these appears in the SDK's excluded archive types, the
        /// mailbox default becomes false unless the archive scan mode is Full.
        /// </summary>
        internal static readonly IEnumerable<ArchiveTypes> MailBoxArchiveTypes = new[]
        {
            ArchiveTypes.ARCHIVE_TYPE_MAIL_UUE, ArchiveTypes.ARCHIVE_TYPE_MAIL_MIME,
            ArchiveTypes.ARCHIVE_TYPE_MAIL_PLAIN, ArchiveTypes.ARCHIVE_TYPE_MAIL_PST,
            ArchiveTypes.ARCHIVE_TYPE_MAIL_MBX, ArchiveTypes.ARCHIVE_TYPE_MAIL_MSG,
            ArchiveTypes.ARCHIVE_TYPE_MAIL_EMLX, ArchiveTypes.ARCHIVE_TYPE_MAIL_OLM
        };

        /// <summary>
        /// Disk image formats, tested against the excluded archive types the same way to derive the
        /// disk-image default.
        /// </summary>
        internal static readonly IEnumerable<ArchiveTypes> DiskImagesArchiveTypes = new[]
        {
            ArchiveTypes.ARCHIVE_TYPE_CDIMAGE_ISO, ArchiveTypes.ARCHIVE_TYPE_CDIMAGE_UDF
        };

        private readonly ILogger _logger = LoggerFactory.GetLogger<VirusScanSettingsProvider>(Component.Plugins);
        private readonly IScanConfigurationStorage _configurationStorage;
        /// <summary>
        /// Resolved on the first access of Value, so the system-events API is only created when the
        /// USB notifier setting is first read or written.
        /// </summary>
        private readonly Lazy<ISystemEventsConfiguratorApi> _systemEventsConfiguratorApi;
        /// <summary>
        /// Static and shared by all instances, so each new provider rewrites these defaults from
        /// its own configuration storage; the literal values here only hold until
        /// UpdateDefaultSettings runs.
        /// </summary>
        internal static SettingsMap SettingsMap { get; } = new SettingsMap
        {
            { "OnDemandScanAllFiles", new SettingInfo
                {
                    DefaultValue = false,
                    IsUacRequired = false
                }
            },
            { "OnDemandScanArchives", new SettingInfo
                {
                    DefaultValue = true,
                    IsUacRequired = false
                }
            },
            { "OnDemandScanUsbNotifierEnabled", new SettingInfo
                {
                    DefaultValue = true,
                    IsUacRequired = false
                }
            },
            { "OnDemandScanArchivesIncludeMailBoxes", new SettingInfo
                {
                    DefaultValue = false,
                    IsUacRequired = false
                }
            },
            { "OnDemandScanArchivesIncludeDiskImages", new SettingInfo
                {
                    DefaultValue = true,
                    IsUacRequired = false
                }
            },
            { "OnDemandScanArchivesRecursionDepthLimit", new SettingInfo
                {
                    DefaultValue = 20,
                    IsUacRequired = false
                }
            }
        };

        /// <param name="settings">Global settings provider.</param>
        /// <param name="configurationStorage">For accessing SDK defaults.</param>
        /// <param name="systemEventsConfiguratorApi">For accessing SDK's system events configurations.</param>
        public VirusScanSettingsProvider(IGlobalSettings settings, IScanConfigurationStorage configurationStorage,
            Lazy<ISystemEventsConfiguratorApi> systemEventsConfiguratorApi) : base(settings, SettingsMap, SettingsSections.VirusScan)
        {
            _configurationStorage = configurationStorage;
            _systemEventsConfiguratorApi = systemEventsConfiguratorApi;
            // Runs after the base constructor has already received SettingsMap, so the SDK-derived
            // defaults replace the fallback values after that handoff.
            UpdateDefaultSettings();
        }
               
        public override string Key => "VirusScanSettings";

        /// <param name="name">Name of the setting as defined in Spotlight's product configuration.</param>
        /// <param name="value">The value of the setting to set.</param>
        /// <returns><c>true</c> if successful; otherwise, <c>false</c>.</returns>
        public override bool SetSetting<T>(string name, T value)
        {
            if (name == "OnDemandScanUsbNotifierEnabled")
            {
                // Boxing through object lets the generic T be cast to bool; a value of T that does
                // not unbox to bool throws InvalidCastException.
                object settingValue = value;
                return SetUsbNotifierEnabled((bool)settingValue);
            }
            return base.SetSetting(name, value);
        }

        /// <param name="name">Name of the setting as defined in Spotlight's product configuration.</param>
        /// <returns>The <c>value</c> of the requested setting.</returns>
        public override T GetSetting<T>(string name)
        {
            if (name == "OnDemandScanUsbNotifierEnabled")
            {
                // The bool result is boxed and then cast to T, so reading this setting with any T
                // other than bool throws InvalidCastException.
                return (T)(object)GetUsbNotifierEnabled();
            }
            return base.GetSetting<T>(name);
        }

        private void UpdateDefaultSettings()
        {
            ScanConfiguration defaultConfiguration = _configurationStorage.DefaultConfiguration;
            // True only when the SDK default scans all file types; any other FileScanType gives
            // false.
            SettingsMap["OnDemandScanAllFiles"].DefaultValue = defaultConfiguration.FileScanType == FileScanType.All;
            SettingsMap["OnDemandScanArchives"].DefaultValue = defaultConfiguration.IsArchiveScanEnabled;
            SettingsMap["OnDemandScanArchivesIncludeMailBoxes"].DefaultValue = GetDefaultValue(defaultConfiguration, MailBoxArchiveTypes);
            SettingsMap["OnDemandScanArchivesIncludeDiskImages"].DefaultValue = GetDefaultValue(defaultConfiguration, DiskImagesArchiveTypes);
            // The SDK's recursion limit is cast to int to match the type of the fallback default
            // of 20.
            SettingsMap["OnDemandScanArchivesRecursionDepthLimit"].DefaultValue = (int)defaultConfiguration.ArchiveMaxRecursion;
        }

        /// <summary>
        /// Example: archive scanning on, mode not Full, and ARCHIVE_TYPE_MAIL_PST in the exclusions
        /// gives false for mailboxes, while mode Full gives true whatever is excluded; with archive
        /// scanning off the result is always false.
        /// </summary>
        private static bool GetDefaultValue(ScanConfiguration defaultConfiguration, IEnumerable<ArchiveTypes> archiveTypes) =>
            defaultConfiguration.IsArchiveScanEnabled && (defaultConfiguration.ArchiveScanMode == ArchiveScanMode.Full || !AreArchiveTypesExcluded(defaultConfiguration, archiveTypes));

        /// <summary>
        /// A null exclusion list counts as nothing excluded, and a single matching type is enough
        /// to return true.
        /// </summary>
        private static bool AreArchiveTypesExcluded(ScanConfiguration defaultConfiguration, IEnumerable<ArchiveTypes> archiveTypes) =>
            defaultConfiguration.ExcludedArchiveTypes != null && archiveTypes.Any(x => defaultConfiguration.ExcludedArchiveTypes.Contains(x));

        private bool GetUsbNotifierEnabled()
        {
            Result<bool, EpSdkError> result = _systemEventsConfiguratorApi.Value.GetUsbNotifier();
            return result.Match
            (
                isEnabled => isEnabled,
                error =>
                {
                    // A failed read is logged and reported as disabled, so a caller cannot tell an
                    // SDK failure from a notifier that is off.
                    error.Log(_logger, "Failed to get UsbNotifier setting.");
                    return false;
                }
            );
        }

        private bool SetUsbNotifierEnabled(bool enabled)
        {
            // Any successful result returns true whatever its payload; an error is logged and
            // returns false.
            var result = _systemEventsConfiguratorApi.Value.SetUsbNotifier(enabled);
            return result.Match
            (
                success => true,
                error =>
                {
                    error.Log(_logger, "Failed to set UsbNotifier setting.");
                    return false;
                }
            );
        }
    }
}
