/*
 * Telemetry arguments for a file shredder run: how many items were deleted and the name of the
 * algorithm used.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class TelemetryFileShredderUseArgs : DefaultArgs
    {
        public int ItemsDeleted { get; set; }
        public string ShredderAlgorithm { get; set; }
    }
}
