/*
 * Incident kinds; PortScan, with value 0, is the only member.
 */
using System;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Common
{
    [Serializable]
    public enum IncidentType
    {
        PortScan = 0,
    }
}
