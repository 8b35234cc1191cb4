/*
 * Defines setting keys for the game booster plugin, mixing nameof values with hand-written
 * literals.
 */
namespace Dalrotia.Spotlight.Common.Utils.Configuration.Plugin
{
    public static class GameBoosterSettingsKeys
    {
        public const string EnableWidget = nameof(EnableWidget);

        public const string RestrictUserProcesses = nameof(RestrictUserProcesses);

        public const string RestrictSystemProcesses = nameof(RestrictSystemProcesses);

        public const string OptimizePowerPlan = nameof(OptimizePowerPlan);

        /// <summary>
        /// These three literals spell "list" in lower case, so the stored key differs in casing
        /// from the constant name.
        /// </summary>
        public const string DetectionBlackList = "DetectionBlacklist";

        public const string DetectionWhiteList = "DetectionWhitelist";

        public const string TamperBlackList = "TamperBlacklist";

        public const string IsFeatureOn = nameof(IsFeatureOn);

        public const string DashboardViewMode = "DashboardViewMode";
    }
}
