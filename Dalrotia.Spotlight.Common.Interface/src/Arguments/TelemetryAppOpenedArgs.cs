/*
 * Telemetry arguments for an app-open event, recording source, source variant and action; the base
 * class is ApplicationStateAwareArgs.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class TelemetryAppOpenedArgs : ApplicationStateAwareArgs
    {
        public string Source { get; set; }
        public string SourceVariant { get; set; }
        public string Action { get; set; }
    }
}
