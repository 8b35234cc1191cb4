/*
 * Registers the game booster settings page under the Performance parent at order 100. The page's
 * visibility is decided once, at construction, by asking the booster service whether the feature
 * is available and whether the hardware fails its checks.
 */
namespace Dalrotia.Spotlight.UI.Plugin.GameBooster.Settings
{
    using DryIocAttributes;
    using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Response;
    using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Services;
    using Dalrotia.Spotlight.UI.Common.Settings;

    [ExportEx(typeof(ISettingsPageInfo))]
    public class GameBoosterSettingsPageInfo : SettingsPageInfo
    {
        public GameBoosterSettingsPageInfo(IGameBoosterServiceClient gameBoosterService)
            : base("PerformanceGameboosterTitle", IsSettingsPageVisible(gameBoosterService), "imgPerformanceGameBoosterTile")
        {
        }

        public override string ParentKey => "Performance";
        public override float Order => 100f;

        private static bool IsSettingsPageVisible(IGameBoosterServiceClient gameBoosterService)
        {
            var incompatiblilityReasonForInitializationFailure = gameBoosterService.GetHardwareIncompatibilityReason().Reason;

            var isGameBoosterAvailable = gameBoosterService.IsFeatureAvailable().Data;
            var isHardwareIncompatible =
                incompatiblilityReasonForInitializationFailure == GameBoosterHardwareIncompatibleReason.TooFewCores ||
                incompatiblilityReasonForInitializationFailure == GameBoosterHardwareIncompatibleReason.TooLittleMemory;

            // The page is visible only when the feature is available and the incompatibility
            // reason is neither too few cores nor too little memory. Any other reason still leaves
            // the page visible if the feature is available.
            return isGameBoosterAvailable && !isHardwareIncompatible;
        }
    }
}
