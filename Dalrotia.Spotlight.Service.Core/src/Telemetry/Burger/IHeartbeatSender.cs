/*
 * Sends a heartbeat synchronously and takes a cancellation token for the send.
 */
using System.Threading;

namespace Dalrotia.Spotlight.Service.Core.Telemetry.Burger
{
    public interface IHeartbeatSender
    {
        void Send(CancellationToken cancellation);
    }
}
