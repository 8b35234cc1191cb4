/*
 * Collects the string keys used to store software updater settings, plus the tracking category and
 * display names for settings whose changes are tracked. The values are const, so other assemblies
 * that reference them embed each value at compile time and see a change only after rebuilding.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software
{
    public static class SettingNames
    {
        public const string AutoUpdateState = "AutoUpdateState";
        public const string LastScanDateTimeUtc = "LastScanDateTimeUtc";
        public const string LastUpdateAttemptSetting = "LastUpdateAttemptSetting";
        public const string IsCacheMigratedToOpswat = "IsCacheMigratedToOpswat";
        public const string FirefoxAutoUpdateResetPerformed = "FirefoxAutoUpdateResetPerformed";

        // Those settings will be tracked when changed
        public const string SettingChangedTrackingCategory = "SWU";
        /// <summary>
        /// This and the next name are the display names for the two tracked settings, grouped under
        /// the category above.
        /// </summary>
        public const string AutoUpdateSetting = "SWU Auto Update";
        public const string ExcludedAppsSetting = "SWU Excluded Apps";
    }
}
