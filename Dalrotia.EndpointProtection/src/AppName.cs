using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// An application allowed by name in web protection.
    /// </summary>
    [DataContract]
    public struct AppName
    {
    }
}
