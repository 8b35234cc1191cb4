/*
 * Sets the local State string of the message named by NcpMessageId; the constructor fixes Id to
 * MessageId, and the message is paired with Nil.
 */
using System;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    [Serializable]
    public class UpdateLocalStateMessage : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{83CBA43D-0FA5-4DCE-9E09-22D6108D8BA8}");
        public static Type ReturnType => typeof(Nil);

        public UpdateLocalStateMessage()
        {
            Id = MessageId;
        }

        public string NcpMessageId { get; set; }
        public string State { get; set; }
    }
}
