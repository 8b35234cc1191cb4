/*
 * Telemetry arguments naming the VPN upgrade button that was clicked.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class TelemetryVpnUpgradeClickArgs : DefaultArgs
    {
        public string ButtonName { get; set; }
    }
}
