using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// A behavior detection that asks for an action (see SetActionForBehaviorDetection).
    /// </summary>
    [DataContract]
    public struct BehaviorDetection
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "pid")]
        public int Pid { get; set; }

        [DataMember(Name = "filePath")]
        public string FilePath { get; set; }

        [DataMember(Name = "parentProcessId")]
        public int ParentProcessId { get; set; }

        [DataMember(Name = "parentProcessPath")]
        public string ParentProcessPath { get; set; }

        [DataMember(Name = "malwareName")]
        public string MalwareName { get; set; }

        [DataMember(Name = "triggerInfo")]
        public string TriggerInfo { get; set; }
    }
}
