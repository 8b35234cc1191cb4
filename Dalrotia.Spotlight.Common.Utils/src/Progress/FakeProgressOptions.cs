/*
 * Settings for FakeProgress.Start: the final value, the time to reach it and the tick period.
 */
using System;

namespace Dalrotia.Spotlight.Common.Utils.Progress
{
    public class FakeProgressOptions
    {
        public int MaxValue { get; set; }
        public TimeSpan TimeToReachMaxValue { get; set; }
        public TimeSpan UpdateInterval { get; set; }
    }
}
