/*
 * Defines serializable argument types that report on antivirus scans. The progress and finished
 * event arguments each wrap an AntivirusScanState, and the finished one also carries a scheduler
 * task Guid. AntivirusScanState collects the scan's counters, flags, detections and status in one
 * object. Its copy constructor builds a second state from an existing one, but both states keep
 * the same detections list.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments
{
    [Serializable]
    public class AntivirusScanStatusArgs : DefaultArgs
    {
        public AvScanType ScanType { get; set; }
    }

    [Serializable]
    public class AntivirusScanProgressEventArgs : DefaultArgs
    {
        public AntivirusScanState State { get; set; }
    }

    [Serializable]
    public class AntivirusScanFinishedEventArgs : DefaultArgs
    {
        public AntivirusScanState State { get; set; }

        public Guid SchedulerTaskId { get; set; }
    }

    [Serializable]
    public class AntivirusScanState
    {
        public AvScanType ScanType { get; set; }

        public double Progress { get; set; }

        public int Detected { get; set; }

        public int Scanned { get; set; }

        public int Skipped { get; set; }

        public int Uploaded { get; set; }

        public int Fixed { get; set; }

        public int NotFixed { get; set; }

        public bool RestartRequired { get; set; }

        public bool RescueMediumNeeded { get; set; }

        public string LastScanned { get; set; }

        /// <summary>
        /// Starts as an empty list, so a new state reports no detections instead of null. The copy
        /// constructor may replace it with the source's list, which can be null.
        /// </summary>
        public List<DetectionItem> Detections { get; set; } = new List<DetectionItem>();

        public bool IsScheduled { get; set; }

        public AvScanActionOnDetection ActionOnDetection { get; set; }

        public AvScanProfile Profile { get; set; }

        public AvScanStatus Status { get; set; }

        public int Quarantined { get; set; }

        /// <summary>
        /// Leaves every property at its default value, with Detections empty.
        /// </summary>
        public AntivirusScanState()
        {
        }

        /// <summary>
        /// Copies each property from scanState in turn. A null scanState throws
        /// NullReferenceException on the first read.
        /// </summary>
        public AntivirusScanState(AntivirusScanState scanState)
        {
            ScanType = scanState.ScanType;
            Progress = scanState.Progress;
            Detected = scanState.Detected;
            Scanned = scanState.Scanned;
            Skipped = scanState.Skipped;
            Uploaded = scanState.Uploaded;
            Fixed = scanState.Fixed;
            NotFixed = scanState.NotFixed;
            RestartRequired = scanState.RestartRequired;
            RescueMediumNeeded = scanState.RescueMediumNeeded;
            LastScanned = scanState.LastScanned;
            // Assigns the same List instance, so the copy and the source share one Detections
            // list. Adding or removing a detection through either state shows up in both.
            Detections = scanState.Detections;
            IsScheduled = scanState.IsScheduled;
            ActionOnDetection = scanState.ActionOnDetection;
            Profile = scanState.Profile;
            Status = scanState.Status;
            Quarantined = scanState.Quarantined;
        }
    }
}
