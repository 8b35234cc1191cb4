/*
 * Telemetry payload for a smart scan fix: its result, whether a restart is required, the scan
 * statistics and an optional fix duration.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Issues;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class TelemetrySmartScanFixedIssuesArgs : DefaultArgs
    {
        public OperationResult Result { get; set; }

        public bool RestartRequired { get; set; }

        public ScanStatistics Statistics { get; set; }

        public TimeSpan? FixTime { get; set; }
    }
}
