/*
 * String ids of the known dashboard quick actions; each value equals its constant's name, so
 * either can serve as the lookup key.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Models.QuickActions
{
    public static class KnownQuickActions
    {
        public const string SmartScan = "SmartScan";
        public const string Vpn = "Vpn";
        public const string DriverUpdater = "DriverUpdater";
        public const string IdentityAssistant = "IdentityAssistant";
        public const string PasswordManager = "PasswordManager";
        public const string DuplicateFinder = "DuplicateFinder";
        public const string AdvancedTools = "AdvancedTools";
    }
}
