/*
 * Defines the JSON shape used in both directions of the long poll: a list of entries, each with an
 * entity, channel, revision and payload. It serves as the request body and as the parsed response.
 */
using Newtonsoft.Json;

namespace Dalrotia.Oxygen.Spoc
{
    // RegistrationArray may be serialized to JSON
    public class RegistrationArray
    {
        [JsonProperty("registration")]
        public System.Collections.Generic.List<Registration> Registration { get; set; }
    }

    public class Registration
    {
        [JsonProperty("entity")]
        public string Entity { get; set; }

        [JsonProperty("channel")]
        public int Channel { get; set; }

        [JsonProperty("revision")]
        public int Revision { get; set; }

        [JsonProperty("payload")]
        public string Payload { get; set; }
     }
}
