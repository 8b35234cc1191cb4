/*
 * Separates read access to an exposed IP address that may be absent from storage that can also
 * persist it.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Interface;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn
{
    public interface IExposedIpAddressProvider
    {
        Maybe<IExposedIpAddress> Get();
    }

    interface IExposedIpAddressStorage : IExposedIpAddressProvider
    {
        void Persist(IExposedIpAddress ipAddress);
    }
}
