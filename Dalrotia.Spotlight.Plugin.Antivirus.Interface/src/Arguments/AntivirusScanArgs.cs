/*
 * Holds the parameters of an antivirus scan request in a serializable object derived from
 * DefaultArgs. The AvScanType enum that names the kind of scan sits beside it.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments
{
    [Serializable]
    public class AntivirusScanArgs : DefaultArgs
    {
        public AvScanType ScanType { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Locations and Profiles start as empty arrays, so a caller that sets neither gets
        /// zero-length arrays instead of null.
        /// </summary>
        public string[] Locations { get; set; } = new string[0];

        public AvScanProfile[] Profiles { get; set; } = new AvScanProfile[0];

        public bool RunScanSilent { get; set; }

        public AvScanActionOnDetection ActionOnDetection { get; set; }

        public bool IsScheduled { get; set; }

        public Guid SchedulerTaskId { get; set; }
    }

    [Serializable]
    public enum AvScanType
    {
        Default,
        Smart,
        Standard,
        SmartScan,
        Scheduled,
        ScheduledScan,
        Profiled,
        CommandLine
    }
}
