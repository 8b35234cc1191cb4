/*
 * Sends one event asynchronously. The cancellation token lets the caller abort a send that is
 * still pending.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Service.Core.Telemetry.Burger.Dto;

namespace Dalrotia.Spotlight.Service.Core.Telemetry.Burger
{
    interface IBurgerClient
    {
        Task SendAsync(BurgerEvent burgerEvent, CancellationToken cancellation);
    }
}
