/*
 * Intrusion-detection switches serialized by DataMember key: a master Enabled flag,
 * automatic-blocking flags for intruders in general and for private and local ones, and a flag for
 * echo replies.
 */
namespace Dalrotia.EndpointProtection
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public struct FirewallIdsOptions
    {
        [DataMember(Name = "enabled")]
        public bool Enabled { get; set; }

        [DataMember(Name = "autoBlockIntruders")]
        public bool AutoBlockIntruders { get; set; }

        /// <summary>
        /// Signed Int32 with no range check here; a default struct leaves it 0.
        /// </summary>
        [DataMember(Name = "autoBlockPeriod")]
        public Int32 AutoBlockPeriod { get; set; }

        [DataMember(Name = "autoBlockPrivateIntruders")]
        public bool AutoBlockPrivateIntruders { get; set; }

        [DataMember(Name = "enableEchoReplies")]
        public bool EnableEchoReplies { get; set; }

        [DataMember(Name = "autoBlockLocalIntruders")]
        public bool AutoBlockLocalIntruders { get; set; }
    };
}
