using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Progress of a running update.
    /// </summary>
    [DataContract]
    public struct UpdateStatus
    {
        [DataMember(Name = "currentStep")]
        public int CurrentStep { get; set; }

        [DataMember(Name = "totalSteps")]
        public int TotalSteps { get; set; }
    }
}
