/*
 * Telemetry arguments for a popup button click: popup name, button name and any dropdown choice
 * made.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class TelemetryPopupButtonClickArgs : DefaultArgs
    {
        public string Popup { get; set; }
        public string ButtonName { get; set; }
        public string DropDownChoice { get; set; }
    }
}
