/*
 * Telemetry arguments for driver updater scan events, with a start flag, result type, outdated
 * driver count and one string key/value map per product.
 */
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class TelemetryDriverUpdaterScanArgs : DefaultArgs
    {
        public bool IsScanStart { get; set; }
        public string ResultType { get; set; }
        public int OutdatedCount { get; set; }
        public List<Dictionary<string, string>> Products { get; set; }
    }
}
