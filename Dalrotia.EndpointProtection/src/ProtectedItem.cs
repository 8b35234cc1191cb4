using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// A path or registry key on the (obsolete) protection list.
    /// </summary>
    [DataContract]
    public struct ProtectedItem
    {
        [DataMember(Name = "item")]
        public string Item { get; set; }
    }
}
