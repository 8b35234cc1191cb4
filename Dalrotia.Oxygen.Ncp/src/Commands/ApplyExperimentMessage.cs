/*
 * A request that carries one ApplyExperimentInput in Experiment, tagged with a fixed MessageId and
 * paired with Nil as its ReturnType.
 */
using System;
using Dalrotia.Oxygen.Ncp.Bridge.Api.Core;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    public class ApplyExperimentMessage : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{5084D371-F33A-4DC8-935B-680ABDF7E697}");
        public static Type ReturnType => typeof(Nil);

        public ApplyExperimentMessage()
        {
            Id = MessageId;
        }

        public ApplyExperimentInput Experiment { get; set; }
    }
}
