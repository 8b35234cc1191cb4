/*
 * Generic telemetry event made of a name and an array of properties, built on
 * ApplicationStateAwareArgs.
 */
using System;
using System.Linq;
using Dalrotia.Spotlight.Core.Telemetry;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class TelemetryEventArgs : ApplicationStateAwareArgs
    {
        public TelemetryEventArgs(string eventName, params TelemetryEventProperty[] properties)
        {
            EventName = eventName;
            // ToArray copies the params array, so later changes to the caller's array do not reach
            // Properties; passing a null array throws here.
            Properties = properties.ToArray();
        }

        public string EventName { get; set; }
        public TelemetryEventProperty[] Properties { get; set; }
    }
}
