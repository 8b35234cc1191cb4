/*
 * Request to run a scheduler job, giving an integer action code, a profile string, and whether a
 * user triggered it.
 */
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.AcpResources
{
    [DataContract]
    public class RunSchedulerJob
    {
        [DataMember(Name = "action")]
        public int Action { get; set; }

        [DataMember(Name = "profile")]
        public string Profile { get; set; }

        [DataMember(Name = "user_triggered")]
        public bool UserTriggered { get; set; }
    }
}
