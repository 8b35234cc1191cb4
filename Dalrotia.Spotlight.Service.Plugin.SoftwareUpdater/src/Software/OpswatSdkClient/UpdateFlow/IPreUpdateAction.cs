/*
 * Runs a step for the given product signature before its update.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.UpdateFlow
{
    internal interface IPreUpdateAction
    {
        void Execute(int signature);
    }
}
