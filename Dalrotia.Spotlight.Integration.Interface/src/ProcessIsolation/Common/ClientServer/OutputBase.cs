using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Integration.Interface.ProcessIsolation.Common.ClientServer
{
    /// <summary>
    /// Base of every SDK reply; each call's reply type derives from it.
    /// </summary>
    [DataContract]
    public abstract class OutputBase
    {
    }
}
