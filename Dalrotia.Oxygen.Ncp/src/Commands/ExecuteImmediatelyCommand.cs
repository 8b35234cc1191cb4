/*
 * Names one message by NcpMessageId for immediate execution; the constructor stamps the fixed
 * MessageId, and ReturnType is Nil.
 */
using System;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    public class ExecuteImmediatelyCommand : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{2C2565EE-8BDC-4F78-A3A6-A7747CFF459F}");
        public static Type ReturnType => typeof(Nil);

        public ExecuteImmediatelyCommand()
        {
            Id = MessageId;
        }

        public string NcpMessageId { get; set; }
    }
}
