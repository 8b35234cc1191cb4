/*
 * Requests the named operation with an array of OperationParameter values, a DisplayContext and an
 * NcpMessageId; the constructor fixes Id, and ReturnType is Nil.
 */
using System;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    public class PerformOperation : MessageBase
    {
        public static readonly Guid MessageId = new Guid("609D7DFF-99FA-42FE-927C-144426232E2D");

        public static Type ReturnType => typeof(Nil);

        public PerformOperation()
        {
            Id = MessageId;
        }

        public string OperationName { get; set; }
        public OperationParameter[] Parameters { get; set; }

        public DisplayContext DisplayContext { get; set; }


        public string NcpMessageId { get; set; }
    }
}
