using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Enumerates the different IP address types.
    /// </summary>
    [DataContract]
    public enum AddressType
    {
        /// <summary>
        /// placeholder
        /// </summary>
        Any = 0,
        /// <summary>
        /// e.g. 127.0.0.1
        /// </summary>
        Loopback,
        /// <summary>
        /// IP address of the local device
        /// </summary>
        Local,
        /// <summary>
        /// e.g. 224.0.0.1 - 239.255.255.255
        /// </summary>
        Multicast,
        /// <summary>
        /// e.g. 255.255.255.255
        /// </summary>
        Broadcast,
        /// <summary>
        /// e.g. 10.x.y.z
        /// </summary>
        Private,
        /// <summary>
        /// Valid public IPv4/6 address
        /// </summary>
        Public,
    }
}
