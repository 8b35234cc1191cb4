/*
 * Classifies update-flow failures; Unknown comes first, so it is the default value, zero.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.UpdateFlow
{
    internal enum ErrorCode
    {
        Unknown,
        InvalidProduct,
        FetchUpdatesError,
        InstallationFailed,
        CannotTerminateProduct,
        
    }
}
