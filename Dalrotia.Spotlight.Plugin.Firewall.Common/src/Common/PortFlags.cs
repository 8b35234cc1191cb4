/*
 * Bit flags that combine with |; FIN through URG use the TCP header's flag bits, so SYN|ACK is
 * 0x12.
 */
using System;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Common
{
    [Flags]
    [Serializable]
    public enum PortFlags
    {
        FIN = 0b_0000_0001,
        SYN = 0b_0000_0010,
        RST = 0b_0000_0100,
        PSH = 0b_0000_1000,
        ACK = 0b_0001_0000,
        URG = 0b_0010_0000,
        Microsoft = 0b_0100_0000
    }
}
