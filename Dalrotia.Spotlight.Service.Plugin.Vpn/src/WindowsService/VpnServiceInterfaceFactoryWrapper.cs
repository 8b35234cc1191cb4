/*
 * Creates service interfaces by name through a single factory built in the constructor from a new
 * service locator and pipe channel factory. Every call reuses that same factory instance.
 */
using Dalrotia.Win.Messaging;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn.WindowsService
{
    [ExportEx(typeof(IVpnServiceInterfaceFactoryWrapper))]
    public class VpnServiceInterfaceFactoryWrapper : IVpnServiceInterfaceFactoryWrapper
    {
        private readonly ServiceInterfaceFactory _serviceInterfaceFactory;

        public VpnServiceInterfaceFactoryWrapper()
        {
            _serviceInterfaceFactory = new ServiceInterfaceFactory(new ServiceLocator(), new PipeChannelFactory());
        }

        public IService CreateServiceInterface(string serviceName)
        {
            return _serviceInterfaceFactory.CreateServiceInterface(serviceName);
        }
    }
}
