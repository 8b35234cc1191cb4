/*
 * Contract for creating a messaging service interface for a named service.
 */
using Dalrotia.Win.Messaging;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn.WindowsService
{
    public interface IVpnServiceInterfaceFactoryWrapper
    {
        IService CreateServiceInterface(string serviceName);
    }
}
