/*
 * Data contracts for the JSON request read from the external pipe: a command under "c" and a
 * payload under "p" that holds the service id and the section to open.
 */
namespace Dalrotia.Spotlight.Service.ConnectServicesClient.NamedPipes.ExternalCommunication.DataContract
{
    using System.Runtime.Serialization;

    [DataContract]
    public class OpenWebResourceMessage
    {
        [DataMember(Name = "c")]
        public string Command { get; set; }
        [DataMember(Name = "p")]
        public OpenWebResourcePayload Payload { get; set; }
    }

    [DataContract]
    public class OpenWebResourcePayload
    {
        public OpenWebResourcePayload(string serviceId, string section)
        {
            ServiceId = serviceId;
            Section = section;
        }
        /// <summary>
        /// The request handler requires a section and, unless the section is login, a service id.
        /// </summary>
        [DataMember(Name = "serviceId")]
        public string ServiceId { get; set; }
        [DataMember(Name = "section")]
        public string Section { get; set; }
    }
}
