/*
 * Response pairing an IsSupported flag with the firewall's name string.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Response
{
    [Serializable]
    public class FirewallSupportedResponse : DefaultResponse
    {
        public bool IsSupported { get; set; }
        public string FirewallName { get; set; }
    }
}
