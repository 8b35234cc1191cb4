/*
 * Telemetry arguments naming a shown banner, built on ApplicationStateAwareArgs.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class TelemetryShowBannerArgs : ApplicationStateAwareArgs
    {
        public string Banner { get; set; }
    }
}
