/*
 * One sample: total CPU usage, null without a CPU counter, and idle time per disk instance.
 */
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Core.Utils
{
    public class PerformanceDataEventArgs : EventArgs
    {
        public float? TotalCpuUsage { get; set; }

        public Dictionary<string, float> DetailedDiskIdleTime { get; set; }
    }
}
