// Replaces Dalrotia.Acp.Messages.Message of the maker's Dalrotia.Acp library: one ACP message (request, response or notification).
using System.Net;
using Newtonsoft.Json;
using ServiceStack.Text;

namespace Dalrotia.Acp.Messages
{
    /// <summary>Which of the three ACP message kinds a message is.</summary>
    public enum MessageType
    {
        Unknown,
        Request,
        Response,
        Notification
    }

    /// <summary>
    /// The common fields of every ACP message. The payload is kept as JSON text; a message built from
    /// an object serializes that object each time the text is read, so later changes to it are seen.
    /// </summary>
    public class Message
    {
        private string _payload;

        public Message()
        {
            Headers = new HeaderCollection();
        }

        /// <summary>Copies every field of another message, the payload included.</summary>
        protected Message(Message other) : this()
        {
            if (other == null)
            {
                return;
            }

            Acp = other.Acp;
            Type = other.Type;
            Id = other.Id;
            Verb = other.Verb;
            Host = other.Host;
            Path = other.Path;
            Sender = other.Sender;
            StatusCode = other.StatusCode;
            Headers = new HeaderCollection(other.Headers);
            PayloadObject = other.PayloadObject;
            _payload = other._payload;
        }

        /// <summary>Protocol version, "1.0".</summary>
        public string Acp { get; set; } = "1.0";

        public MessageType Type { get; set; }

        public string Id { get; set; }

        public string Verb { get; set; }

        /// <summary>Host the request is addressed to.</summary>
        public string Host { get; set; }

        public string Path { get; set; }

        /// <summary>Host a notification comes from.</summary>
        public string Sender { get; set; }

        public HttpStatusCode StatusCode { get; set; }

        public HeaderCollection Headers { get; set; }

        /// <summary>The payload as JSON text, or null when the message has none.</summary>
        [JsonIgnore]
        public string Payload
        {
            get => PayloadObject != null ? AcpMessageSerializer.Instance.SerializePayload(PayloadObject) : _payload;
            set
            {
                _payload = value;
                PayloadObject = null;
            }
        }

        /// <summary>The payload parsed as a JSON object, so its children can be read as JSON text.</summary>
        [JsonIgnore]
        public JsonObject PayloadData => string.IsNullOrWhiteSpace(Payload) ? null : JsonObject.Parse(Payload);

        /// <summary>The object the payload was built from, if any.</summary>
        [JsonIgnore]
        protected internal object PayloadObject { get; set; }

        public string GetRawPayload() => Payload;

        /// <summary>
        /// The payload read as <typeparamref name="TPayload"/>; afterwards the message serializes that object,
        /// so changes made to it travel with the message. Null when there is no payload or it is not such JSON.
        /// </summary>
        protected TPayload GetPayload<TPayload>() where TPayload : class
        {
            if (PayloadObject is TPayload typed)
            {
                return typed;
            }

            var raw = Payload;
            if (string.IsNullOrWhiteSpace(raw))
            {
                return null;
            }

            try
            {
                typed = AcpMessageSerializer.Instance.DeserializePayload<TPayload>(raw);
            }
            catch (JsonException)
            {
                return null;
            }

            PayloadObject = typed;
            return typed;
        }

        public bool IsRequest() => Type == MessageType.Request;

        public bool IsResponse() => Type == MessageType.Response;

        public bool IsNotification() => Type == MessageType.Notification;

        public override string ToString() => AcpMessageSerializer.Instance.SerializeToJson(this);
    }
}
