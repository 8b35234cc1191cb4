using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// An open on-demand scan session.
    /// </summary>
    [DataContract]
    public struct ScanSessionInfo
    {
    }
}
