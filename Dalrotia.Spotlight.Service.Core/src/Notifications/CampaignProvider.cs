/*
 * Merges the campaigns that each registered specific provider offers for a trigger and returns the
 * first one that is currently active. The order of the injected providers, and of each provider's
 * campaigns, decides which campaign wins when several are active.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    [ExportEx(typeof(ICampaignProvider))]
    public class CampaignProvider : ICampaignProvider
    {
        private readonly IEnumerable<ISpecificCampaignProvider> _specificCampaignProviders;

        public CampaignProvider(IEnumerable<ISpecificCampaignProvider> specificCampaignProviders)
        {
            _specificCampaignProviders = specificCampaignProviders;
        }

        public Maybe<ICampaign> GetActiveCampaign(Trigger trigger)
        {
            // Returns an empty Maybe when no provider yields an active campaign, including when no
            // providers are registered.
            return _specificCampaignProviders.SelectMany(p => p.GetCampaigns(trigger))
                                             .Where(campaign => campaign.IsActive())
                                             .FirstOrNone();
        }
    }
}
