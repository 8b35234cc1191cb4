/*
 * Lists host launch outcomes; Ok is an alias with the same value as Started.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient
{
    public enum HostLauncherResult
    {
        Failed,
        Started,
        AlreadyRunning,
        Ok = Started
    }
}
