/*
 * Publishes USB attachment notifications as UsbDeviceAttached events carrying a UsbDevice.
 */
using System;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces
{
    interface ISystemEventsApi
    {
        event EventHandler<UsbDevice> UsbDeviceAttached;
    }
}
