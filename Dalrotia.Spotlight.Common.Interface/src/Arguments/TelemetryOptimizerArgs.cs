/*
 * Telemetry arguments for an optimizer run: its statistics, the user's selection, and a nullable
 * Duration that stays null when no timing is set.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class TelemetryOptimizerArgs : DefaultArgs
    {
        public OptimizerStatistics Statistics { get; set; }
        public TimeSpan? Duration { get; set; }
        public OptimizerSelection Selection { get; set; }
    }
    
    /// <summary>
    /// Space, issue and app totals for an optimizer run, each stored as a long.
    /// </summary>
    [Serializable]
    public class OptimizerStatistics
    {
        public long Space { get; set; }
        public long Issues { get; set; }
        public long Apps { get; set; }
    }
}
