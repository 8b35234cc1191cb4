// Replaces Dalrotia.Oxygen.MtsClient.Model: the messages of the message targeting service (MTS) and its answers to a fetch.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dalrotia.Oxygen.MtsClient.Model
{
    /// <summary>One message targeted at this endpoint.</summary>
    public class Message
    {
        public string MessageId { get; set; }

        public string State { get; set; }

        public Dictionary<string, string> Metadata { get; set; } = new Dictionary<string, string>();

        /// <summary>The metadata value under key, or null when the message has none.</summary>
        public string GetMetadataValue(string key)
        {
            return Metadata != null && Metadata.TryGetValue(key, out var value) ? value : null;
        }

        /// <summary>The message as JSON.</summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class MessageList
    {
        public List<Message> Messages { get; set; } = new List<Message>();
    }

    public enum MtsResponseCode
    {
        Success,
        NoNewMessage,
        Error
    }

    /// <summary>The answer to a fetch of the messages of an endpoint.</summary>
    public class MtsResponse
    {
        public MtsResponseCode ResponseCode { get; set; }

        public DateTimeOffset? TimeStamp { get; set; }

        public int MessageCount => MessageList?.Messages?.Count ?? 0;

        public MessageList MessageList { get; set; }
    }
}
