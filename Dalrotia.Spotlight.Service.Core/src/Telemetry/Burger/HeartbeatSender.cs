/*
 * Builds a one-record heartbeat event stamped with the current UTC time and hands its delivery to
 * the thread pool, so Send returns before the HTTP request finishes. Errors never reach the caller
 * because SendAsync logs them.
 */
using System.Threading;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Telemetry.Burger.Dto;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Telemetry.Burger
{
    [ExportEx(typeof(IHeartbeatSender))]
    internal class HeartbeatSender : IHeartbeatSender
    {
        private readonly IBurgerClient _burgerClient;
        private readonly IRecordFactory _recordFactory;
        private readonly ITaskRunner _taskRunner;
        private readonly IClock _clock;

        public HeartbeatSender(IBurgerClient burgerClient,
                               IRecordFactory recordFactory,
                               ITaskRunner taskRunner,
                               IClock clock)
        {
            _burgerClient = burgerClient;
            _recordFactory = recordFactory;
            _taskRunner = taskRunner;
            _clock = clock;
        }

        public void Send(CancellationToken cancellation)
        {
            // The timestamp and record are built on the calling thread, before the background send
            // starts.
            var burgerEvent = new BurgerEvent
            {
                Records = new [] { _recordFactory.CreateHeartbeat(_clock.UtcNow) }
            };

            // The token goes to the runner as well as to the request itself.
            _taskRunner.StartOnThreadPoolThread(() => _burgerClient.SendAsync(burgerEvent, cancellation), cancellation);
        }
    }
}
