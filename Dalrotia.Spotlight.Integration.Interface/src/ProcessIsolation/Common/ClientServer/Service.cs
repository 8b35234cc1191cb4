using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Integration.Interface.ProcessIsolation.Common.ClientServer
{
    /// <summary>
    /// A service entry of a product's components reply (GetComponentsOutput.Services).
    /// </summary>
    [DataContract]
    public sealed class Service
    {
    }
}
