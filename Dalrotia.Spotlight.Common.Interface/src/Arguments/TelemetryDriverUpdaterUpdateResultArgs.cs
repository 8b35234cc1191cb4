/*
 * Telemetry arguments for a driver update result: fixed count, result type, one string key/value
 * map per product, and whether it was an update-all run.
 */
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class TelemetryDriverUpdaterUpdateResultArgs : DefaultArgs
    {
        public int UpdateFixCount { get; set; }
        public string ResultType { get; set; }
        public List<Dictionary<string, string>> ProductResults { get; set; }
        public bool IsUpdateAll { get; set; }
    }
}
