/*
 * Produces ISwuSpotlightClient instances; each one is IDisposable, so whoever creates it should
 * dispose it.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient
{
    using Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.Communication;

    internal interface IOpswatSdkClientFactory
    {
        ISwuSpotlightClient Create();
    }
}
