using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// A process that ended.
    /// </summary>
    [DataContract]
    public struct ProcessInfoOnExit
    {
    }
}
