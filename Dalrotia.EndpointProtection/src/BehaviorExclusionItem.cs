using System;
using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// An exclusion made from a behavior detection.
    /// </summary>
    [DataContract]
    public struct BehaviorExclusionItem
    {
        [DataMember(Name = "exclusionInfo")]
        public string ExclusionInfo { get; set; }

        [DataMember(Name = "processPath")]
        public string ProcessPath { get; set; }

        [DataMember(Name = "parentProcessPath")]
        public string ParentProcessPath { get; set; }

        [DataMember(Name = "malwareName")]
        public string MalwareName { get; set; }

        [DataMember(Name = "timeStamp")]
        public DateTime TimeStamp { get; set; }
    }
}
