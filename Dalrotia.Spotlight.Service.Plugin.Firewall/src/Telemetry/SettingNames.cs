/*
 * Telemetry category and display names used when reporting changes to the firewall settings.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Firewall.Telemetry
{
    internal static class SettingNames
    {
        public const string SettingChangedTrackingCategory = "Firewall";

        public const string AutoAllowTrustedAppsSetting = "Firewall Auto Allow Trusted Apps";
        public const string AutoBlockIntruders = "Firewall Auto Block Intruders";
    }
}
