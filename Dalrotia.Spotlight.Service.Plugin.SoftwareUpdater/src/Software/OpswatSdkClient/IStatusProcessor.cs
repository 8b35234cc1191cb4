/*
 * Takes a Status and returns a processed Status, possibly a different object.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient
{
    using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;

    internal interface IStatusProcessor
    {
        Status Process(Status status);
    }
}
