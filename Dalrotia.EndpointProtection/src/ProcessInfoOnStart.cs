using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// A process that started.
    /// </summary>
    [DataContract]
    public struct ProcessInfoOnStart
    {
    }
}
