/*
 * A pair of durations, response time and total time, set only by its constructor and built by
 * NcpMessageModel.GetResponseTime.
 */
using System;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Logic; 

public sealed class NcpResponseTime
{
    public NcpResponseTime(TimeSpan responseTime, TimeSpan totalTime)
    {
        ResponseTime = responseTime;
        TotalTime= totalTime;
    }

    public TimeSpan ResponseTime { get; private set; }

    public TimeSpan TotalTime { get; private set; }
}
