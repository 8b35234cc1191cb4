/*
 * Fixed string keys for settings providers, written as literals that match their identifiers.
 * Being const, they are compiled into every caller, so changing a value requires rebuilding the
 * code that depends on it.
 */
namespace Dalrotia.Spotlight.Common.Interface.Settings
{
    /// <summary>
    /// Provides keys for settings providers.
    /// </summary>
    /// <remarks>
    /// <see cref="ISettingsProvider">ISettingsProvider</see>
    /// </remarks>
    public static class SettingsProviderKey
    {
        /// <summary>
        /// ISettingsProvider requires providers that share a key to behave the same, so reusing one
        /// of these strings for a different provider breaks that rule.
        /// </summary>
        public const string General = "General";

        public const string Notifications = "Notifications";

        public const string AntivirusGeneral = "AntivirusGeneral";

        public const string Rtp = "Rtp";

        public const string VirusScanSettings = "VirusScanSettings";

        public const string DummyPlugin = "DummyPlugin"; // Proof of concept second plugin

        public const string ScanExceptions = "ScanExceptions";

        public const string WebProtection = "WebProtection";

        public const string GameBooster = "GameBooster";

        public const string IdentityAssistant = "IdentityAssistant";
        public const string AllowedProcesses = "AllowedProcesses";

        public const string ThreatCategories = "ThreatCategories";

        public const string UsbWhitelist = "UsbWhitelist";
    }
}
