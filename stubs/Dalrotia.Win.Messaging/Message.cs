// Replaces Dalrotia.Win.Messaging's Message and MessageSerializer: JSON-RPC 2.0 requests, responses, errors and notifications.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Win.Messaging
{
    public enum MessageType
    {
        Request,
        Response,
        Error,
        Notification
    }

    public class Message
    {
        public MessageType Type { get; set; }

        /// <summary>Pairs a response or error with its request; none on notifications.</summary>
        public string Id { get; set; }

        public string Method { get; set; }

        public JToken Params { get; set; }

        /// <summary>The result of a response, or the error object of an error.</summary>
        public JToken Result { get; set; }

        public static Message CreateRequest(string method)
        {
            return new Message { Type = MessageType.Request, Id = Guid.NewGuid().ToString(), Method = method };
        }

        public static Message CreateNotification(string method)
        {
            return new Message { Type = MessageType.Notification, Method = method };
        }

        public static Message CreateResponse(Message request, JToken result)
        {
            return new Message { Type = MessageType.Response, Id = request.Id, Result = result };
        }

        public static Message CreateError(Message request, string error)
        {
            return new Message { Type = MessageType.Error, Id = request.Id, Result = new JObject { ["code"] = -32000, ["message"] = error } };
        }

        public override string ToString()
        {
            return MessageSerializer.ToJObject(this).ToString(Formatting.None);
        }
    }

    public static class MessageSerializer
    {
        public static JObject ToJObject(Message message)
        {
            if (message == null)
            {
                return null;
            }

            var json = new JObject { ["jsonrpc"] = "2.0" };
            if (message.Id != null)
            {
                json["id"] = message.Id;
            }

            switch (message.Type)
            {
                case MessageType.Request:
                case MessageType.Notification:
                    json["method"] = message.Method;
                    if (message.Params != null)
                    {
                        json["params"] = message.Params;
                    }

                    break;
                case MessageType.Error:
                    json["error"] = message.Result;
                    break;
                default:
                    json["result"] = message.Result ?? JValue.CreateNull();
                    break;
            }

            return json;
        }

        public static Message FromJObject(JObject json)
        {
            var id = (string)json["id"];
            if (json["method"] != null)
            {
                return new Message { Type = id == null ? MessageType.Notification : MessageType.Request, Id = id, Method = (string)json["method"], Params = json["params"] };
            }

            return json["error"] != null
                ? new Message { Type = MessageType.Error, Id = id, Result = json["error"] }
                : new Message { Type = MessageType.Response, Id = id, Result = json["result"] };
        }
    }
}
