// Replaces Dalrotia.Acp.Messages.Notification of the maker's Dalrotia.Acp library: a change announced by a host for a path.
namespace Dalrotia.Acp.Messages
{
    public class Notification : Message
    {
        public Notification()
        {
            Type = MessageType.Notification;
        }

        public Notification(Message message) : base(message)
        {
            Type = MessageType.Notification;
        }

        public static Notification Create(string verb, string path, string sender, object payload)
        {
            return new Notification
            {
                Verb = verb,
                Path = path,
                Sender = sender,
                PayloadObject = payload
            };
        }

        /// <summary>A copy that shares nothing with the original: the payload is copied as JSON text.</summary>
        public static Notification Clone(Notification notification)
        {
            if (notification == null)
            {
                return null;
            }

            var payload = notification.Payload;
            return new Notification(notification) { Payload = payload };
        }
    }
}
