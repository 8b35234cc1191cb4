using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    // Proxy object that wraps proxy data for gateway usage
    //
    [DataContract]
    public struct ProxySettings
    {
        /// <summary>
        /// Proxy server address
        /// </summary>
        [DataMember(Name = "server")]
        public string Server { get; set; }

        /// <summary>
        /// Proxy server port
        /// </summary>
        [DataMember(Name = "port")]
        public int Port { get; set; }

        /// <summary>
        /// User
        /// </summary>
        [DataMember(Name = "user")]
        public string User { get; set; }

        /// <summary>
        /// Password
        /// </summary>
        [DataMember(Name = "password")]
        public string Password { get; set; }
    }
}
