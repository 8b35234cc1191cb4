/*
 * Telemetry arguments for an error, naming the component and message, with an Exception object
 * that may be null.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class TelemetryErrorArgs : ApplicationStateAwareArgs
    {
        public string Component { get; set; }
        public string Message { get; set; }
        public Exception Exception { get; set; }
    }
}
