// Replaces Dalrotia.Acp.Messages.AcpMessageSerializer of the maker's Dalrotia.Acp library: ACP messages to and from JSON text.
using System;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ServiceStack.Text;

namespace Dalrotia.Acp.Messages
{
    /// <summary>
    /// Writes a message as one JSON object: {"acp":"1.0","type":"request","id":..,"verb":..,"host":..,
    /// "path":..,"sender":..,"status":200,"headers":{..},"payload":{..}}; members without a value are left out and
    /// the payload is embedded as JSON, not as a string.
    /// </summary>
    public sealed class AcpMessageSerializer
    {
        private static readonly Lazy<AcpMessageSerializer> LazyInstance = new Lazy<AcpMessageSerializer>(() => new AcpMessageSerializer());

        /// <summary>Settings for payload objects: null members are left out.</summary>
        public static readonly JsonSerializerSettings PayloadSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore
        };

        private AcpMessageSerializer()
        {
        }

        public static AcpMessageSerializer Instance => LazyInstance.Value;

        public string SerializeToJson(Message message)
        {
            if (message == null)
            {
                return null;
            }

            var json = new JObject { ["acp"] = message.Acp ?? "1.0" };
            if (message.Type != MessageType.Unknown)
            {
                json["type"] = message.Type.ToString().ToLowerInvariant();
            }

            AddIfSet(json, "id", message.Id);
            AddIfSet(json, "verb", message.Verb);
            AddIfSet(json, "host", message.Host);
            AddIfSet(json, "path", message.Path);
            AddIfSet(json, "sender", message.Sender);
            if (message.StatusCode != 0)
            {
                json["status"] = (int)message.StatusCode;
            }

            if (message.Headers != null && message.Headers.Count > 0)
            {
                var headers = new JObject();
                foreach (var header in message.Headers)
                {
                    headers[header.Key] = header.Value;
                }

                json["headers"] = headers;
            }

            var payload = message.Payload;
            if (!string.IsNullOrWhiteSpace(payload))
            {
                json["payload"] = ParsePayload(payload);
            }

            return json.ToString(Formatting.None);
        }

        /// <summary>
        /// Gives a Request, Response or Notification according to "type" (a plain Message when it is
        /// missing), or null for empty text. Text that is not a JSON object throws a JsonException.
        /// </summary>
        public Message DeserializeFromJson(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            var obj = JObject.Parse(json);
            var message = new Message
            {
                Acp = (string)obj["acp"],
                Id = (string)obj["id"],
                Verb = (string)obj["verb"],
                Host = (string)obj["host"],
                Path = (string)obj["path"],
                Sender = (string)obj["sender"]
            };

            if (obj["status"] != null && obj["status"].Type != JTokenType.Null)
            {
                message.StatusCode = (HttpStatusCode)(int)obj["status"];
            }

            if (obj["headers"] is JObject headers)
            {
                foreach (var header in headers.Properties())
                {
                    message.Headers.Append(header.Name, header.Value.Type == JTokenType.String ? (string)header.Value : header.Value.ToString(Formatting.None));
                }
            }

            var payload = obj["payload"];
            if (payload != null && payload.Type != JTokenType.Null)
            {
                message.Payload = payload.Type == JTokenType.String ? (string)payload : payload.ToString(Formatting.None);
            }

            switch (((string)obj["type"])?.ToLowerInvariant())
            {
                case "request":
                    return new Request(message);
                case "response":
                    return new Response(message);
                case "notification":
                    return new Notification(message);
                default:
                    return message;
            }
        }

        /// <summary>
        /// JSON text is taken as it is, a ServiceStack JsonObject is written by ServiceStack (its values
        /// already are JSON), any other object by Newtonsoft.Json honouring its DataMember names.
        /// </summary>
        public string SerializePayload(object payload)
        {
            switch (payload)
            {
                case null:
                    return null;
                case string text:
                    return text;
                case JsonObject jsonObject:
                    return ServiceStack.Text.JsonSerializer.SerializeToString(jsonObject);
                case JToken token:
                    return token.ToString(Formatting.None);
                default:
                    return JsonConvert.SerializeObject(payload, PayloadSettings);
            }
        }

        public T DeserializePayload<T>(string payload)
        {
            return string.IsNullOrWhiteSpace(payload) ? default : JsonConvert.DeserializeObject<T>(payload, PayloadSettings);
        }

        private static JToken ParsePayload(string payload)
        {
            try
            {
                return JToken.Parse(payload);
            }
            catch (JsonReaderException)
            {
                // A payload that is not JSON (for example an HTML error page) travels as a string.
                return new JValue(payload);
            }
        }

        private static void AddIfSet(JObject json, string name, string value)
        {
            if (value != null)
            {
                json[name] = value;
            }
        }
    }
}
