/*
 * Telemetry arguments naming, by view key, the UI view that was closed.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class TelemetryUiCloseArgs : DefaultArgs
    {
        public string ViewKey { get; set; }
    }
}
