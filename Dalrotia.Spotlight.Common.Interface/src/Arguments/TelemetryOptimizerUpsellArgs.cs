/*
 * Telemetry arguments with the title of the upsell button involved.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class TelemetryOptimizerUpsellArgs : DefaultArgs
    {
        public string ButtonTitle { get; set; }
    }
}
