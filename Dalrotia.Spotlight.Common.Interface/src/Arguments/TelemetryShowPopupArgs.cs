/*
 * Telemetry arguments naming the popup that was shown.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class TelemetryShowPopupArgs : DefaultArgs
    {
        public string Popup { get; set; }
    }
}
