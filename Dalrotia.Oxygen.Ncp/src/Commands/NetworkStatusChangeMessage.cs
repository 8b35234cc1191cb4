/*
 * Announces a change in connectivity through the single IsConnected flag; the constructor fixes
 * Id, and ReturnType is Nil.
 */
using System;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    [Serializable]
    public class NetworkStatusChangeMessage : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{343B9B6C-BC0D-4908-AB41-19FEE77D02BF}");
        public static Type ReturnType => typeof(Nil);

        public NetworkStatusChangeMessage()
        {
            Id = MessageId;
        }

        public bool IsConnected { get; set; }
    }
}
