/*
 * Carries one TelemetryMessage together with a raw Payload string; the constructor fixes Id to
 * MessageId, and the message is paired with Nil.
 */
using System;
using Dalrotia.Oxygen.Ncp.Rest.Models;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    [Serializable]
    public class NcpServerCallMessage : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{0705C1E6-01D6-456F-896E-0EE944CE923A}");
        public static Type ReturnType => typeof(Nil);

        public NcpServerCallMessage()
        {
            Id = MessageId;
        }
        public TelemetryMessage TelemetryMessage { get; set; }
        public string Payload { get; set; }
    }
}
