using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// A file access blocked by real-time protection.
    /// </summary>
    [DataContract]
    public struct RtpFileAccessItem
    {
    }
}
