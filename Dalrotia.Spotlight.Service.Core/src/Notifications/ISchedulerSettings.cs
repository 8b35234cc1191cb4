/*
 * Declares the TimeSpans between queued messages and between instant messages.
 */
using System;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    public interface ISchedulerSettings
    {
        TimeSpan TimeSpanBetweenQueuedMessages { get; }

        TimeSpan TimeSpanBetweenInstantMessages { get; }
    }
}
