/*
 * Payload of the FirewallProviderChanged event, holding the FirewallProviderType it reports.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Arguments
{
    [Serializable]
    public class FirewallProviderChangedArgs : DefaultArgs
    {
        public FirewallProviderType ProviderType { get; set; }
    }
}
