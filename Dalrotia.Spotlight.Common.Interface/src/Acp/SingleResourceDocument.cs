/*
 * Top-level DataContract envelope nesting a Resource<T> under the key "data", so the payload sits
 * at data.attributes.
 */
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Common.Interface.Acp
{
    [DataContract]
    public class SingleResourceDocument<T>
    {
        [DataMember(Name = "data")] public Resource<T> Data { get; set; }
    }
}
