/*
 * Telemetry arguments for showing a screen: its view key, variation and the source that opened it;
 * built on ApplicationStateAwareArgs.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class TelemetryShowScreenArgs : ApplicationStateAwareArgs
    {
        public string ViewKey { get; set; }
        public string Variation { get; set; }
        public ShowScreenSource Source { get; set; }
    }
}
