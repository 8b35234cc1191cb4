/*
 * Exposes a single integer operating-system identifier.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.Products
{
    internal interface IOsIdProvider
    {
        int Id { get; }
    }
}
