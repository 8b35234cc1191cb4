/*
 * Serializable record of one antivirus scan that groups its profile, start mode, statistics,
 * action on detection and status into one object, as carried by TelemetryAvScanIssuesFixedArgs.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class AvScanInfo
    {
        public AvScanProfile ScanProfile { get; set; }

        public JobStartMode StartMode { get; set; }

        public AvScanStatistics Statistics { get; set; }

        public AvScanActionOnDetection ActionOnDetection { get; set; }

        public AvScanStatus Status { get; set; }
    }
}
