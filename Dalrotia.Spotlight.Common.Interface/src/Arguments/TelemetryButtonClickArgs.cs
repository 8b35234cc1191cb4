/*
 * Telemetry arguments naming the button the user clicked.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class TelemetryButtonClickArgs : DefaultArgs
    {
        public string ButtonName { get; set; }
    }
}
