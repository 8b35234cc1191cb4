/*
 * Pairs NetworkStatusMessage, a request with no fields, with NetworkStatus, whose only value is a
 * masked IP address string; the constructor fixes the request's Id.
 */
using System;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    [Serializable]
    public class NetworkStatus
    {
        public string MaskedIpAddress { get; set; }
    }

    [Serializable]
    public class NetworkStatusMessage : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{47339745-8AE7-41B2-BF5F-A00EC6089012}");
        public static Type ReturnType => typeof(NetworkStatus);

        public NetworkStatusMessage()
        {
            Id = MessageId;
        }
    }
}
