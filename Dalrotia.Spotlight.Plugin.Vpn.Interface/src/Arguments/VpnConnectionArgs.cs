/*
 * Carries the target server's id, host, port, protocol and latency into ConnectVpn, plus a
 * TriggerSource string.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments
{
    [Serializable]
    public sealed class VpnConnectionArgs : DefaultArgs
    {
        public string Id { get; set; }
        public string Host { get; set; }
        public int Port { get; set; }
        public string Protocol { get; set; }
        public int Latency { get; set; }
        public string TriggerSource { get; set; }
    }
}
