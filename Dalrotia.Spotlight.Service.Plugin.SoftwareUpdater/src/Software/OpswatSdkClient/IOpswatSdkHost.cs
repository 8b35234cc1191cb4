/*
 * Defines the SDK host as a single parameterless Run operation.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient
{
    public interface IOpswatSdkHost
    {
        void Run();
    }
}
