/*
 * Pairs VpnStatusMessage, a request with no fields, with VpnStatus, which holds two flags for
 * connection and data limit; the constructor stamps the fixed MessageId into Id.
 */
using System;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    [Serializable]
    public class VpnStatus
    {
        public bool IsConnected { get; set; }

        public bool IsDataLimitReached { get; set; }
    }

    [Serializable]
    public class VpnStatusMessage : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{5388525E-7AE8-4B98-AC8F-FE1A925A0B86}");
        public static Type ReturnType => typeof(VpnStatus);

        public VpnStatusMessage()
        {
            Id = MessageId;
        }
    }
}
