/*
 * Telemetry arguments for a driver update request: how many drivers, and whether all were chosen.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class TelemetryDriverUpdaterUpdateRequestedArgs : DefaultArgs
    {
        public int DriverCount { get; set; }
        public bool IsUpdateAll { get; set; }
    }
}
