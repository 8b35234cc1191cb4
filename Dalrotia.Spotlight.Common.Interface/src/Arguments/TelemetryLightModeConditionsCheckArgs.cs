/*
 * Telemetry arguments holding the result of a light mode conditions check as text.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class TelemetryLightModeConditionsCheckArgs : DefaultArgs
    {
        public string Result { get; set; }
    }
}
