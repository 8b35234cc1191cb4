using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Defines the direction in which a connection was initiated.
    /// </summary>
    [DataContract]
    public enum Direction
    {
        /// <summary>
        /// placeholder
        /// </summary>
        Any = 0,
        /// <summary>
        /// from outside to inside
        /// </summary>
        Inbound,
        /// <summary>
        /// from inside to outside
        /// </summary>
        Outbound,
    }
}
