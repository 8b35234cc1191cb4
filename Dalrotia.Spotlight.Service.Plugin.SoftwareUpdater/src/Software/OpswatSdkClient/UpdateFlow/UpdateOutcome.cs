/*
 * Lists update outcomes; Applied and AppliedOnReboot alias Success and RestartRequired by value.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.UpdateFlow
{
    internal enum UpdateOutcome
    {
        AlreadyUpToDate,
        Success,
        RestartRequired,
        Applied = Success,
        AppliedOnReboot = RestartRequired,
    }
}
