/*
 * A single group identifier constant, equal to its own identifier via nameof.
 */
namespace Dalrotia.Spotlight.Common.Utils.Configuration.Plugin
{
    public static class GameBoosterSettingsGroupIds
    {
        public const string OptimizationSettingsGroup = nameof(OptimizationSettingsGroup);
    }
}
