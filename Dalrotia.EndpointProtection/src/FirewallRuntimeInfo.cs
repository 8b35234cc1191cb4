/*
 * Runtime status snapshot: IsRunning plus three enable flags, each paired with an unsigned 64-bit
 * event counter for the sensor, inspector and intrusion parts.
 */
namespace Dalrotia.EndpointProtection
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public struct FirewallRuntimeInfo
    {
        [DataMember(Name = "isRunning")]
        public bool IsRunning { get; set; }
        [DataMember(Name = "sensorEnabled")]
        public bool SensorEnabled { get; set; }
        [DataMember(Name = "inspectorEnabled")]
        public bool InspectorEnabled { get; set; }
        [DataMember(Name = "intrusionEnabled")]
        public bool IntrusionEnabled { get; set; }
        /// <summary>
        /// The counters are UInt64, so they cannot go negative; a default instance reports all
        /// three as 0.
        /// </summary>
        [DataMember(Name = "sensorEvents")]
        public UInt64 SensorEvents { get; set; }
        [DataMember(Name = "inspectorEvents")]
        public UInt64 InspectorEvents { get; set; }
        [DataMember(Name = "intrusionEvents")]
        public UInt64 IntrusionEvents { get; set; }
    };
}
