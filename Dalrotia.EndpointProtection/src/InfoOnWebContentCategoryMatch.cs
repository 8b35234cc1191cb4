using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// A web access that matched denied web categories.
    /// </summary>
    [DataContract]
    public struct InfoOnWebContentCategoryMatch
    {
        [DataMember(Name = "url")]
        public string Url { get; set; }

        [DataMember(Name = "categories")]
        public List<int> Categories { get; set; }

        [DataMember(Name = "processId")]
        public int ProcessId { get; set; }

        [DataMember(Name = "processPath")]
        public string ProcessPath { get; set; }

        [DataMember(Name = "origin")]
        public int Origin { get; set; }
    }
}
