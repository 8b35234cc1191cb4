/*
 * Contract for a speedup app that reports whether it is installed and can be started with a
 * parameter.
 */
namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup
{
    internal interface ISpeedupApp
    {
        bool IsInstalled { get; }
        void Start(string parameter);
    }
}
