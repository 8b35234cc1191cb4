/*
 * Two serializable feature switches, returned inside FirewallSettingsResponse.
 */
using System;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Common
{
    [Serializable]
    public class FirewallSettings
    {
        public bool AutoAllowTrustedApps { get; set; }
        public bool AutoBlockIntruders { get; set; }
    }
}
