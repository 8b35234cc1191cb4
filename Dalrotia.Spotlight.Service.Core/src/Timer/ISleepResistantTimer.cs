/*
 * A timer that raises Elapsed. It is started with or without a new interval and stopped
 * explicitly; Interval reads the current period.
 */
using System;

namespace Dalrotia.Spotlight.Service.Core.Timer
{
    public interface ISleepResistantTimer
    {
        event EventHandler Elapsed;

        TimeSpan Interval { get; }

        void Start(TimeSpan interval);

        void Start();

        void Stop();
    }
}
