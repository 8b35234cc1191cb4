/*
 * Contract for asynchronously starting, stopping and restarting the VPN Windows service and
 * waiting until it runs, each cancellable by token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn.WindowsService
{
    public interface IVpnServiceController
    {
        Task StartVpnServiceAsync(CancellationToken cancellationToken);

        Task StopVpnServiceAsync(CancellationToken cancellationToken);

        Task RestartVpnServiceAsync(CancellationToken cancellationToken);

        Task WaitForVpnServiceRunning(CancellationToken cancellationToken);
    }
}
