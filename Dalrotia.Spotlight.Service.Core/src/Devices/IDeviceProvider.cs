/*
 * Declares optional access to the current device resource, plus a DeviceChanged event.
 */
using System;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Core.Devices
{
    public interface IDeviceProvider
    {
        event EventHandler DeviceChanged;

        Maybe<Resource<Device>> GetDevice();
    }
}
