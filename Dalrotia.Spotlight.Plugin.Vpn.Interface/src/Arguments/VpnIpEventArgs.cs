/*
 * Event payload for IpRefreshed, wrapping one IpData with the address and country.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments
{
    [Serializable]
    public sealed class VpnIpEventArgs : DefaultArgs
    {
        public IpData IpData { get; set; }
    }
}
