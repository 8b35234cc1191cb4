/*
 * Reports whether the VPN traffic limit has been reached.
 */
namespace Dalrotia.Spotlight.Service.Core.Services.Vpn
{
    public interface IVpnTrafficInfoProvider
    {
        bool IsTrafficLimitReached();
    }
}
