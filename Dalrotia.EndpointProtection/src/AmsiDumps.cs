using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Directory is rewritten by LongPathPrefixConverter only under Json.NET;
    /// DataContractSerializer ignores that attribute.
    /// </summary>
    [DataContract]
    public struct AmsiDumps
    {
        /// <summary>
        /// Enable dump storage
        /// </summary>
        [DataMember(Name = "enabled")]
        public bool Enabled { get; set; }

        /// <summary>
        /// Storage directory for content dumps
        /// </summary>
        [DataMember(Name = "directory")]
        [JsonConverter(typeof(LongPathPrefixConverter))]
        public string Directory { get; set; }
    }
}
