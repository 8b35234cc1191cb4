/*
 * Requests the MCRecordData for the message named by NCPMessageId; the constructor sets Id to the
 * fixed MessageId, so every instance carries the same identifier.
 */
using System;
using Dalrotia.Oxygen.Ncp.Db;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    [Serializable]
    public class GetMCRecordMessage : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{E2C6A2E8-5156-4EED-9A5C-4833F6CA1375}");

        public static Type ReturnType => typeof(MCRecordData);

        public GetMCRecordMessage()
        {
            Id = MessageId;
        }

        public string NCPMessageId { get; set; }
    }
}
