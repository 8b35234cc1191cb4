/*
 * Switches the USB notifier on or off and reads back its current state.
 */
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces
{
    interface ISystemEventsConfiguratorApi
    {
        Result<bool, EpSdkError> SetUsbNotifier(bool enabled);
        Result<bool, EpSdkError> GetUsbNotifier();
    }
}
