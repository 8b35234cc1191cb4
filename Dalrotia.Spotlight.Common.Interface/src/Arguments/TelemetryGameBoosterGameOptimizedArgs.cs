/*
 * Telemetry arguments for an optimized game: its title, the number of optimizations and the
 * targets they were applied to.
 */
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class TelemetryGameBoosterGameOptimizedArgs : DefaultArgs
    {
        public string GameTitle { get; set; }
        public int OptimizationsCount { get; set; }

        private List<string> _optimizationTargets = new List<string>();

        public List<string> OptimizationTargets
        {
            get => _optimizationTargets;
            // Setting null stores a fresh empty list, so reads through the property do not return
            // null and callers can add without checking.
            set => _optimizationTargets = value ?? new List<string>();
        }
    }
}
