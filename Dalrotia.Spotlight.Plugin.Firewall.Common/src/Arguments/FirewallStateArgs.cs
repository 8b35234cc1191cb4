/*
 * Running flag used both as SetFirewallState input and as the StatusChanged event payload.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Arguments
{
    [Serializable]
    public class FirewallStateArgs : DefaultArgs
    {
        public bool IsRunning { get; set; }
    }
}
