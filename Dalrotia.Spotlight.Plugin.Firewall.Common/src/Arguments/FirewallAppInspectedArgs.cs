/*
 * Payload of the FirewallAppInspected event, naming an inspected app by InspectId, name and path,
 * plus an Updated flag.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Arguments
{
    [Serializable]
    public class FirewallAppInspectedArgs : DefaultArgs
    {
        public int InspectId { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
        public bool Updated { get; set; }
    }
}
