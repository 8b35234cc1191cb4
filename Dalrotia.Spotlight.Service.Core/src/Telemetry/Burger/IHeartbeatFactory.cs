/*
 * Creates a Heartbeat object without taking any input.
 */
using Dalrotia.Spotlight.Service.Core.Telemetry.Burger.Dto;

namespace Dalrotia.Spotlight.Service.Core.Telemetry.Burger
{
    interface IHeartbeatFactory
    {
        Heartbeat Create();
    }
}
