/*
 * Requests the platform bridge files for an integer BridgeVersion; the reply type is IFileStorage,
 * and the constructor fixes Id to MessageId.
 */
using System;
using Dalrotia.Oxygen.Ncp.Db;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    [Serializable]
    public class GetPlatformBridgeMessage : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{4140B40B-DD50-48D8-8EFD-2FF5EB537B09}");

        public static Type ReturnType => typeof(IFileStorage);

        public GetPlatformBridgeMessage()
        {
            Id = MessageId;
        }

        public int BridgeVersion { get; set; }
    }
}
