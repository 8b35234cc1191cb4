/*
 * Flat record of one observed network connection, serialized under the camel-case keys named in
 * each DataMember; in DataContract serialization only members marked DataMember are written. Being
 * a struct, an unset instance has null strings, zero numbers and false for Inbound.
 */
namespace Dalrotia.EndpointProtection
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public struct ConnectionAlert
    {
        [DataMember(Name = "time")]
        public string Time { get; set; }

        [DataMember(Name = "inspectId")]
        public string InspectId { get; set; }

        [DataMember(Name = "pid")]
        public UInt64 Pid { get; set; }

        [DataMember(Name = "path")]
        public string Path { get; set; }

        [DataMember(Name = "sessionId")]
        public Int32 SessionId { get; set; }

        [DataMember(Name = "sid")]
        public string Sid { get; set; }

        /// <summary>
        /// Direction is a bool here, whereas ConnectionRule states it with its Direction enum.
        /// </summary>
        [DataMember(Name = "inbound")]
        public bool Inbound { get; set; }

        [DataMember(Name = "family")]
        public Int32 Family { get; set; }

        [DataMember(Name = "localAddressType")]
        public AddressType LocalAddressType { get; set; }

        [DataMember(Name = "localAddress")]
        public string LocalAddress { get; set; }

        /// <summary>
        /// Ports are plain Int32 values; nothing in this struct enforces the 0–65535 range.
        /// </summary>
        [DataMember(Name = "localPort")]
        public Int32 LocalPort { get; set; }

        [DataMember(Name = "remoteAddressType")]
        public AddressType RemoteAddressType { get; set; }

        [DataMember(Name = "remoteAddress")]
        public string RemoteAddress { get; set; }

        [DataMember(Name = "remoteDomain")]
        public string RemoteDomain { get; set; }

        [DataMember(Name = "remotePort")]
        public Int32 RemotePort { get; set; }

        [DataMember(Name = "protocol")]
        public Int32 Protocol { get; set; }
    };
}
