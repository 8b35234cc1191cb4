/*
 * Declares six scheduler timing TimeSpans: interval, precision, execute timeout, start delay,
 * resume delay and watchdog interval.
 */
using System;

namespace Dalrotia.Spotlight.Service.Core.Scheduler
{
    public interface ISchedulerConfiguration
    {
        TimeSpan Interval { get; }

        TimeSpan Precision { get; }

        TimeSpan ExecuteTimeout { get; }

        TimeSpan StartDelay { get; }

        TimeSpan ResumeDelay { get; }

        TimeSpan WatchDogInterval { get; }
    }
}
