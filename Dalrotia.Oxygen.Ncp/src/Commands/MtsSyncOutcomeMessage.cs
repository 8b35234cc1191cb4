/*
 * Reports how an Mts sync went for a set of CampaignIds: the Outcome, the request Source, a
 * success flag and any Exception; unlike the other messages here it declares no ReturnType.
 */
using System;
using Dalrotia.Oxygen.Ncp.Bridge.Api;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    [Serializable]
    public class MtsSyncOutcomeMessage :MessageBase
    {
        public static readonly Guid MessageId = new Guid("{C1576434-2702-4F24-BDAA-CD3B843DD36D}");

        public MtsSyncOutcomeMessage()
        {
            Id = MessageId;
        }

        public CampaignId[] CampaignIds { get; set; }

        public MtsSyncOutcome Outcome { get; set; }

        public SynchronizationRequestSource Source { get; set; }

        public Exception Exception { get; set; }

        public bool IsSuccessful { get; set; }
    }
}
