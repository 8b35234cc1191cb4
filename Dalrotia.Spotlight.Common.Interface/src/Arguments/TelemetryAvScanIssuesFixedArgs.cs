/*
 * Telemetry arguments sent once scan issues are fixed, carrying the whole AvScanInfo.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class TelemetryAvScanIssuesFixedArgs : DefaultArgs
    {
        public AvScanInfo ScanInfo { get; set; }
    }
}
