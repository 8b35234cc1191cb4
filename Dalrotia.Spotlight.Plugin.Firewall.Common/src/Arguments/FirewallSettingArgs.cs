/*
 * Single on/off value passed to SetAutoAllowTrustedApps and SetAutoBlockIntruders.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Arguments
{
    [Serializable]
    public class FirewallSettingArgs : DefaultArgs
    {
        public bool IsEnabled { get; set; }
    }
}
