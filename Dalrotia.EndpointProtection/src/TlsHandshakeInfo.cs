namespace Dalrotia.EndpointProtection
{
    using System;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    /// <summary>
    /// Server Host Name SNIs extracted from a client TLS HANDSHAKE messages.
    /// </summary>
    /// <remarks>
    /// The management service can send a filter to skip incoming notifications from the firewall
    /// based on process path hash values and (full or partial) server domain names.
    /// </remarks>
    /// <seealso cref="https://en.wikipedia.org/wiki/Server_Name_Indication"/>
    /// <seealso cref="https://www.rfc-editor.org/rfc/rfc6066#page-6"/>
    [DataContract]
    public struct TlsHandshakeInfo
    {
        /// <summary>
        /// A tag to check if notifications where received in the proper order.
        /// </summary>
        [DataMember(Name = "tag")]
        public UInt64 Tag { get; set; }

        /// <summary>
        /// An ordinal number identifying an TCP/IP connection. Shall be echoed
        /// back with an answer message from rule based connection filtering.
        /// </summary>
        [DataMember(Name = "connectionId")]
        public UInt64 ConnectionId { get; set; }

        /// <summary>
        /// A UTF-8 encoded domain name string from the TLS client hello message or an empty string.
        /// </summary>
        [DataMember(Name = "domain")]
        public string Domain { get; set; }

        /// <summary>
        /// Zero or undefined value if no process has been detected for a connection.
        /// </summary>
        [DataMember(Name = "pid")]
        public UInt64 Pid { get; set; }

        /// <summary>
        /// Zero or undefined value if no session id has been available for a connection.
        /// </summary>
        [DataMember(Name = "sessionId")]
        public UInt64 SessionId { get; set; }

        /// <summary>
        /// A well formed executable path string for the connection process; shall be encoded as UTF-8.
        /// </summary>
        [JsonConverter(typeof(LongPathPrefixConverter))]
        [DataMember(Name = "processPath")]
        public string ProcessPath { get; set; }

        /// <summary>
        /// A user GUID string for the connection process or an empty string.
        /// </summary>
        [DataMember(Name = "userGuidStr")]
        public string UserGuidStr { get; set; }

        /// <summary>
        /// Defines if the TCP connection is from the remote host to the local host(incomming) or the other direction(outgoing).
        /// </summary>
        /// <remarks>
        /// Reserved for future use, browser support for SNI is not limited to port 443.
        /// </remarks>
        [DataMember(Name = "direction")]
        public ConnectionDirection Direction { get; set; }

        /// <summary>
        /// Protocol family for the IP address of the remote host.
        /// </summary>
        [DataMember(Name = "ipFamily")]
        public IpFamily IpFamily { get; set; }

        /// <summary>
        /// The IP address of the remote host.
        /// </summary>
        [DataMember(Name = "destinationIp")]
        public string DestinationIp;

        /// <summary>
        /// The remote TCP/IP port number.
        /// </summary>
        /// <remarks>
        /// Reserved for future use, browser support for SNI is not limited to port 443.
        /// </remarks>
        [DataMember(Name = "destinationPort")]
        public UInt16 DestinationPort { get; set; }

        /// <remarks>
        /// Reserved for future use, browser support for SNI is not limited to port 443.
        /// </remarks>
        [DataMember(Name = "ianaProtocol")]
        public IanaProtocol IanaProtocol { get; set; }
    }
}
