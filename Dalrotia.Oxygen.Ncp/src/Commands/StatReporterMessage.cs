/*
 * Carries one PingParams from the StatReporter library in Params; the constructor fixes Id to
 * MessageId, and the message is paired with Nil.
 */
using System;
using Dalrotia.Oxygen.StatReporter;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    [Serializable]
    public class StatReporterMessage : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{706E04D8-AEA2-407B-A3A4-B71018788D52}");
        public static Type ReturnType => typeof(Nil);

        public StatReporterMessage()
        {
            Id = MessageId;
        }

        public PingParams Params { get; set; }
    }
}
