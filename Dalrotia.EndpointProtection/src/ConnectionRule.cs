/*
 * Connection-matching record that shares keys such as pid, family, addresses, ports and protocol
 * with ConnectionAlert, but states direction as a Direction value and has no time, inspect id,
 * path, session, sid or remote domain.
 */
namespace Dalrotia.EndpointProtection
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public struct ConnectionRule
    {
        [DataMember(Name = "pid")]
        public UInt64 Pid { get; set; }
        /// <summary>
        /// Serialized under the key "direction", where ConnectionAlert uses the boolean key
        /// "inbound".
        /// </summary>
        [DataMember(Name = "direction")]
        public Direction Direction { get; set; }
        [DataMember(Name = "family")]
        public int Family { get; set; }
        [DataMember(Name = "localAddress")]
        public string LocalAddress { get; set; }
        [DataMember(Name = "localAddressType")]
        public AddressType LocalAddressType { get; set; }
        [DataMember(Name = "localPort")]
        public int LocalPort { get; set; }
        [DataMember(Name = "remoteAddress")]
        public string RemoteAddress { get; set; }
        [DataMember(Name = "remoteAddressType")]
        public AddressType RemoteAddressType { get; set; }
        [DataMember(Name = "remotePort")]
        public int RemotePort { get; set; }
        [DataMember(Name = "protocol")]
        public int Protocol { get; set; }
    };
}
