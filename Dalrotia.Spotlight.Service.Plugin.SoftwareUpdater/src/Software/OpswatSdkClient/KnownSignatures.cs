/*
 * Gives the Firefox product signature a named integer constant.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient
{
    public static class KnownSignatures
    {
        public const int Firefox = 3039;
    }
}
