/*
 * Firewall state snapshot: a running flag, enable flags for sensor, inspector and intrusion, and a
 * 64-bit event counter for each.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall
{
    public struct FirewallRuntimeInfo
    {
        public bool IsRunning { get; set; }
        public bool SensorEnabled { get; set; }
        public bool InspectorEnabled { get; set; }
        public bool IntrusionEnabled { get; set; }
        public ulong SensorEvents { get; set; }
        public ulong InspectorEvents { get; set; }
        public ulong IntrusionEvents { get; set; }
    }
}
