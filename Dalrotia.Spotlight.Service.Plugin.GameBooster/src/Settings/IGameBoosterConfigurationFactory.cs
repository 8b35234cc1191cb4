/*
 * Builds a GameBoosterConfiguration on each Create call.
 */
namespace Dalrotia.Spotlight.Service.Plugin.GameBooster.Settings
{
    internal interface IGameBoosterConfigurationFactory
    {
        GameBoosterConfiguration Create();
    }
}
