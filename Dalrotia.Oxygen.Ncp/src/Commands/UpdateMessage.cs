/*
 * Updates a message's state, naming it by NcpMessageId and EntityId, with MessageState and
 * InboxType strings; ReturnType is Nil.
 */
using System;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    [Serializable]
    public class UpdateMessage : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{3114893F-2087-4A26-B25F-3D8C1182FED5}");
        public static Type ReturnType => typeof(Nil);

        public UpdateMessage()
        {
            Id = MessageId;
        }

        public string NcpMessageId { get; set; }
        public string EntityId { get; set; }
        public string MessageState { get; set; }
        public string InboxType { get; set; }
        /// <summary>
        /// Case-sensitive ordinal match: "NA" gives true, while "na" or null gives false.
        /// </summary>
        public bool SpocBump => InboxType == "NA";
    }
}
