/*
 * Contract for asynchronously obtaining a messaging service interface, cancellable through the
 * given token.
 */
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Win.Messaging;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn.WindowsService
{
    public interface IVpnServiceConnector
    {
        Task<IService> ConnectAsync(CancellationToken cancellationToken);
    }
}
