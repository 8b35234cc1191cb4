/*
 * Creates delay awaiters, either constant or exponential backoff capped by a maximum and varied by
 * a random range.
 */
using System;

namespace Dalrotia.Spotlight.Common.Utils.Timer
{
    public interface IDelayAwaiterFactory
    {
        IDelayAwaiter CreateConstantDelay(TimeSpan delay);

        IDelayAwaiter CreateExponentialBackoffDelay(TimeSpan initialDelay, TimeSpan maxDelay, TimeSpan randomDeviationRange);
    }
}
