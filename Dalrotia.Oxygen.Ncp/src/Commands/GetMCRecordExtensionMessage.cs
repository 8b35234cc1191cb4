/*
 * Looks up an MCRecordExtension by the NCPMessageId string; the upper-case NCP spelling differs
 * from the NcpMessageId used by several other messages.
 */
using System;
using Dalrotia.Oxygen.Ncp.Db;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    [Serializable]
    public class GetMCRecordExtensionMessage : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{2ABF29E1-AD4F-4141-A1A8-93B98EE163D5}");

        public static Type ReturnType => typeof(MCRecordExtension);

        public GetMCRecordExtensionMessage()
        {
            Id = MessageId;
        }

        public string NCPMessageId { get; set; }
    }
}
