/*
 * Holds string names for settings, grouped into nested classes by area. Every constant is built
 * with nameof, so its string equals its own identifier; for example, GeneralSettings.LogMode is
 * "LogMode". Renaming an identifier therefore changes the string that callers send or store under
 * that name. The values are const, so they are compiled into each caller, and changing one means
 * those callers must be rebuilt.
 */
namespace Dalrotia.Spotlight.Common.Interface.Settings
{
    public static class SettingNames
    {
        public static class GeneralSettings
        {
            public const string LogMode = nameof(LogMode);
            public const string LogSize = nameof(LogSize);
            public const string UpdateRecurrenceInterval = nameof(UpdateRecurrenceInterval);
            public const string NotificationLevel = nameof(NotificationLevel);
        }

        /// <summary>
        /// Rtp, IdentityAssistant, AllowedProcesses and ThreatCategories match keys in
        /// SettingsProviderKey only by identifier. The nested class name never appears in a
        /// constant's string, because nameof yields just the member name.
        /// </summary>
        public static class Rtp
        {
            public const string FileExtensions = nameof(FileExtensions);
            public const string IsArchiveScanEnabled = nameof(IsArchiveScanEnabled);
            public const string ArchiveMaxRecursion = nameof(ArchiveMaxRecursion);

            public const string ArchiveMaxCount = nameof(ArchiveMaxCount);

            public const string ArchiveMaxSize = nameof(ArchiveMaxSize);

            public const string IsScanNetworkDrivesEnabled = nameof(IsScanNetworkDrivesEnabled);

            public const string WhitelistedUsbDevices = nameof(WhitelistedUsbDevices);

            public const string AddWhitelistedUsb = nameof(AddWhitelistedUsb);

            public const string RemoveWhitelistedUsb = nameof(RemoveWhitelistedUsb);
        }

        /// <summary>
        /// ExcludedProcesses here and GetUserExcludedProcesses in AllowedProcesses are distinct
        /// strings. If two groups declared the same identifier, both constants would hold the
        /// identical string, since nameof drops the class prefix.
        /// </summary>
        public static class Scan
        {
            public const string ExcludedPaths = nameof(ExcludedPaths);

            public const string ExcludedProcesses = nameof(ExcludedProcesses);

            public const string AddExcludedProcess = nameof(AddExcludedProcess);

            public const string RemoveExcludedProcess = nameof(RemoveExcludedProcess);

            public const string AddExcludedFolder = nameof(AddExcludedFolder);

            public const string RemoveExcludedFolder = nameof(RemoveExcludedFolder);

            public const string AddExcludedFile = nameof(AddExcludedFile);

            public const string RemoveExcludedFile = nameof(RemoveExcludedFile);
        }

        /// <summary>
        /// Its single constant's string is "ScanThreatCategories", which has no link to
        /// SettingsProviderKey.ThreatCategories; that key is a separate literal.
        /// </summary>
        public static class ThreatCategories
        {
            public const string ScanThreatCategories = nameof(ScanThreatCategories);
        }

        public static class IdentityAssistant
        {
            public const string ShowInSmartScan = nameof(ShowInSmartScan);
            public const string IsMonitoringEnabled = nameof(IsMonitoringEnabled);
        }

        public static class AllowedProcesses
        {
            public const string GetUserExcludedProcesses = nameof(GetUserExcludedProcesses);

            public const string AddUserExcludedProcess = nameof(AddUserExcludedProcess);

            public const string RemoveUserExcludedProcess = nameof(RemoveUserExcludedProcess);

            public const string GetBehaviorBasedDetectionExclusions = nameof(GetBehaviorBasedDetectionExclusions);

            public const string AddBehaviorBasedDetectionExclusion = nameof(AddBehaviorBasedDetectionExclusion);

            public const string RemoveBehaviorBasedDetectionExcludedProcess = nameof(RemoveBehaviorBasedDetectionExcludedProcess);

            /// <summary>
            /// The string is just "DeleteAll", so nothing in the value itself ties it to this
            /// group.
            /// </summary>
            public const string DeleteAll = nameof(DeleteAll);
        }

        public static class Web
        {
            public const string HttpsScanningEnabled = nameof(HttpsScanningEnabled);
            public const string GetAllowedDomains = nameof(GetAllowedDomains);
            public const string AddAllowedDomain = nameof(AddAllowedDomain);
            public const string RemoveAllowedDomain = nameof(RemoveAllowedDomain);
            public const string GetDeniedDomains = nameof(GetDeniedDomains);
            public const string AddDeniedDomain = nameof(AddDeniedDomain);
            public const string RemoveDeniedDomain = nameof(RemoveDeniedDomain);
            /// <summary>
            /// Unlike the paired Remove names around it, this name has no Allowed or Denied part,
            /// and its string is exactly "RemoveAllDomains".
            /// </summary>
            public const string RemoveAllDomains = nameof(RemoveAllDomains);
            public const string ModifyAllowedDomain = nameof(ModifyAllowedDomain);
            public const string ModifyDeniedDomain = nameof(ModifyDeniedDomain);
            public const string GetAllowedAppFullPaths = nameof(GetAllowedAppFullPaths);
            public const string AddAllowedAppFullPaths = nameof(AddAllowedAppFullPaths);
            public const string RemoveAllowedAppFullPaths = nameof(RemoveAllowedAppFullPaths);
        }
    }
}
