/*
 * Telemetry arguments passing a ready-made parameter set as one JSON string.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class TelemetryRawArgs : DefaultArgs
    {
        public string ParametersJson { get; set; }
    }
}
