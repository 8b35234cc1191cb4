/*
 * Looks up version information for a product by its integer signature.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.Products
{
    internal interface IVersionInfoProvider
    {
        VersionInfo GetVersion(int signature);
    }
}
