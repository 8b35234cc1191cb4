/*
 * Settings for MultiStepFakeProgress.Start: tick period, number of equal steps, per-step time
 * constant and time to fast-forward one step.
 */
using System;

namespace Dalrotia.Spotlight.Common.Utils.Progress
{
    public class MultiStepFakeProgressOptions
    {
        public TimeSpan UpdateInterval { get; set; }
        public int StepsCount { get; set; }
        public TimeSpan StepTimeConstant { get; set; }
        public TimeSpan FastForwardStepTime { get; set; }
    }
}
