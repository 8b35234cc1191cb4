/*
 * Creates an ISingleInstance handle for the SDK without taking a name.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient
{
    using Dalrotia.Spotlight.Common.Utils;

    internal interface IOpswatSdkSingleInstanceFactory
    {
        ISingleInstance Create();
    }
}
