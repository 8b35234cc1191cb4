/*
 * ICMP, Tcp and Udp use IP protocol numbers 1, 6 and 17; the later members get 18 and 19.
 */
using System;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Common
{
    [Serializable]
    public enum PortType
    {
        ICMP = 0x1,
        Tcp = 0x6,
        Udp = 0x11,
        UserModeListen,
        PortTcp
    }
}
