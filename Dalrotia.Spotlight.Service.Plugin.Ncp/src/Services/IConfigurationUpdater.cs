/*
 * Declares a configuration updater that is controlled through Start and Stop.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services
{
    internal interface IConfigurationUpdater
    {
        void Start();
        void Stop();
    }
}
