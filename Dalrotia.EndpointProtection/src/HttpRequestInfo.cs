using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// An HTTP request indication, answered through SetOnHttpRequestResult.
    /// </summary>
    [DataContract]
    public struct HttpRequestInfo
    {
    }
}
