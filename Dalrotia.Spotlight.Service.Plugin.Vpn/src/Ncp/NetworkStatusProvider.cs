/*
 * Exported as the network status provider, it wraps the injected provider's current exposed IP
 * address result in a new NetworkStatus on each GetStatus call, caching nothing between calls.
 */
using Dalrotia.Spotlight.Service.Plugin.Ncp.Interface;
using Dalrotia.Spotlight.Service.Plugin.Vpn.Ncp;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn.Ncp
{
    [ExportEx(typeof(INetworkStatusProvider))]
    internal sealed class NetworkStatusProvider : INetworkStatusProvider
    {
        private readonly IExposedIpAddressProvider _exposedIpAddressProvider;

        public NetworkStatusProvider(IExposedIpAddressProvider exposedIpAddressProvider)
        {
            _exposedIpAddressProvider = exposedIpAddressProvider;
        }

        public NetworkStatus GetStatus()
        {
            return new NetworkStatus(_exposedIpAddressProvider.Get());
        }
    }
}
