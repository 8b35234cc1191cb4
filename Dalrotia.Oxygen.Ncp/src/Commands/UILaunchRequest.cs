/*
 * Asks for a UI of the given Type string, passing OperationParameter values, the NcpMessageId and
 * a DisplayContext; the constructor fixes Id, and ReturnType is Nil.
 */
using System;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    [Serializable]
    public class UILaunchRequest : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{0C3D7718-003B-4D60-8A6F-896756EE7FF9}");
        public static Type ReturnType => typeof(Nil);

        public UILaunchRequest()
        {
            Id = MessageId;
        }

        public string Type { get; set; }


        public OperationParameter[] Parameters { get; set; }


        public string NcpMessageId { get; set; }

        public DisplayContext DisplayContext { get; set; }
    }
}
