/*
 * Creates a heartbeat record stamped with the time stamp passed in.
 */
using System;

namespace Dalrotia.Spotlight.Service.Core.Telemetry.Burger.Dto
{
    interface IRecordFactory
    {
        HeartbeatRecord CreateHeartbeat(DateTime timeStamp);
    }
}
