using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Integration.Interface.ProcessIsolation.Common.ClientServer
{
    /// <summary>
    /// Request of an SDK call: the method to run. Calls that take arguments derive from it and add
    /// their members.
    /// </summary>
    [DataContract]
    public class DefaultInput
    {
        [DataMember(Name = "method", IsRequired = true)]
        public MethodId Method { get; set; }
    }
}
