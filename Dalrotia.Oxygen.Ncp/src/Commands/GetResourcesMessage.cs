/*
 * Requests resources for one message, identified by NcpMessageId plus its integer
 * NcpMessageVersion, with IFileStorage as ReturnType and a fixed MessageId.
 */
using System;
using Dalrotia.Oxygen.Ncp.Db;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    [Serializable]
    public class GetResourcesMessage : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{1A9D5C4A-BFBA-4126-9454-4455D79D0D28}");

        public static Type ReturnType => typeof(IFileStorage);

        public GetResourcesMessage()
        {
            Id = MessageId;
        }

        public string NcpMessageId { get; set; }
        public int NcpMessageVersion { get; set; }
    }
}
