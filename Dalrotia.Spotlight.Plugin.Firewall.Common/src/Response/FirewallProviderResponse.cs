/*
 * Response of GetFirewallProvider, pairing the provider kind with its name string; an unset
 * ProviderType reads as Windows, value 0.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Response
{
    [Serializable]
    public class FirewallProviderResponse : DefaultResponse
    {
        public FirewallProviderType ProviderType { get; set; }
        public string ProviderName { get; set; }
    }
}
