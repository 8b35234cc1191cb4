/*
 * Declares creation of a ConnectServices Device resource object.
 */
using Dalrotia.Acp.Resources.ConnectServices;

namespace Dalrotia.Spotlight.Service.Core.Devices
{
    public interface IDeviceFactory
    {
        Device Create();
    }
}
