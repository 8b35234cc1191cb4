// Replaces Dalrotia.Acp.Messages.Request of the maker's Dalrotia.Acp library: an ACP request to a resource on a host.
using System;

namespace Dalrotia.Acp.Messages
{
    public class Request : Message
    {
        public Request()
        {
            Type = MessageType.Request;
        }

        public Request(Message message) : base(message)
        {
            Type = MessageType.Request;
        }

        /// <summary>Each created request gets a new unique Id, by which its response is matched.</summary>
        public static Request Create(string verb, string host, string path)
        {
            return Create(verb, host, path, null);
        }

        /// <summary>
        /// The payload may be JSON text, a ServiceStack JsonObject or any object that serializes to JSON
        /// (a JSON:API document or resource).
        /// </summary>
        public static Request Create(string verb, string host, string path, object payload)
        {
            return new Request
            {
                Id = Guid.NewGuid().ToString(),
                Verb = verb,
                Host = host,
                Path = path,
                PayloadObject = payload
            };
        }
    }
}
