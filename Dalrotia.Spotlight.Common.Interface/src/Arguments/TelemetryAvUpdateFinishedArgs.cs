/*
 * Telemetry arguments for a finished antivirus update: a numeric result id, whether a hang was
 * detected, and current and previous Epp SDK, engine and Vdf version strings, so the change made
 * by the update can be reported side by side.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class TelemetryAvUpdateFinishedArgs : DefaultArgs
    {
        public int UpdateResultId { get; set; }

        public bool UpdateHangDetected { get; set; }

        public string CurrentEppSdkVersion { get; set; }
        public string PreviousEppSdkVersion { get; set; }

        public string CurrentEppEngineVersion { get; set; }
        public string PreviousEppEngineVersion { get; set; }

        public string CurrentEppVdfVersion { get; set; }
        public string PreviousEppVdfVersion { get; set; }
    }
}
