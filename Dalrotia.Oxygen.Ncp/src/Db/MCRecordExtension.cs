/*
 * Stores extra per-message values under the same messageId key as a message record, serialized to
 * JSON by ToJson and ToString.
 */
using LiteDB;
using Newtonsoft.Json;

namespace Dalrotia.Oxygen.Ncp.Db
{
    public class MCRecordExtension
    {
        [BsonId]
        [JsonProperty("messageId")]
        public string MessageId { get; set; }

        /// <summary>
        /// All three extra values are strings, including the two timestamps.
        /// </summary>
        [JsonProperty("cpeTimestamp")]
        public string CpeTimestamp { get; set; }

        [JsonProperty("executeImmediatelyTimestamp")]
        public string ExecuteImmediatelyTimestamp { get; set; }

        [JsonProperty("experimentName")]
        public string ExperimentName { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        public override string ToString()
        {
            return ToJson();
        }
    }
}
