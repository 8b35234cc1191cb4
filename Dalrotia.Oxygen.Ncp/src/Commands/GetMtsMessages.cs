/*
 * Requests an Mts MessageList for the message named by NcpMessageId; the MtsModel alias points at
 * the MtsClient model namespace, and Id is fixed per instance.
 */
using System;
using MtsModel = Dalrotia.Oxygen.MtsClient.Model;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    [Serializable]
    public class GetMtsMessages : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{31896222-1D9C-438B-B2A7-AB2949EE4EE3}");
        public static Type ReturnType => typeof(MtsModel.MessageList);

        public GetMtsMessages()
        {
            Id = MessageId;
        }

        public string NcpMessageId { get; set; }
    }
}
