using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// TimeStamp is a DateTime, unlike the string timestamp in AmsiAlert, so its wire form follows
    /// the serializer's date handling rather than a fixed string.
    /// </summary>
    [DataContract]
    public struct AmsiExcludedBuffer
    {
        /// <summary>
        /// Timestamp of the detection if known or now
        /// </summary>
        [DataMember(Name = "timeStamp")]
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Excluded clean blob
        /// </summary>
        [JsonConverter(typeof(LongPathPrefixConverter))]
        [DataMember(Name = "dataFile")]
        public string DataFile { get; set; }

        /// <summary>
        /// Excluded process path
        /// </summary>
        [JsonConverter(typeof(LongPathPrefixConverter))]
        [DataMember(Name = "processPath")]
        public string ProcessPath { get; set; }

        /// <summary>
        /// Detection context information
        /// </summary>
        [DataMember(Name = "triggerInfo")]
        public string TriggerInfo { get; set; }
    }
}
