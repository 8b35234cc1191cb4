/*
 * A notification request that carries an MtsMessageID, an event-based flag with its EventName, and
 * a MessageCategory; every instance gets the fixed MessageId as Id and pairs with Nil.
 */
using System;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    [Serializable]
    public class DisplayNotificationMessage : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{2817AE70-24EA-4EA8-A882-1866A24B4069}");
        public static Type ReturnType => typeof(Nil);

        public DisplayNotificationMessage()
        {
            Id = MessageId;
        }

        public string MtsMessageID { get; set; }
        public bool IsEventBasedMessage { get; set; }
        public string EventName { get; set; }
        public string MessageCategory { get; set; }
    }
}
