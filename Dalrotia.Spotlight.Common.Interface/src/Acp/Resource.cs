/*
 * DataContract wrapper that serializes its generic payload under the key "attributes".
 */
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Common.Interface.Acp
{
    [DataContract]
    public class Resource<T>
    {
        [DataMember(Name = "attributes")] public T Attributes { get; set; }
    }
}
