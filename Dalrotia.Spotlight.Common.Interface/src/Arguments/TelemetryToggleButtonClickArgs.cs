/*
 * Telemetry arguments for a toggle click: the button name and the state it switched to.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class TelemetryToggleButtonClickArgs : DefaultArgs
    {
        public string ButtonName { get; set; }

        public ToggleButtonState NewState { get; set; }
    }
}
