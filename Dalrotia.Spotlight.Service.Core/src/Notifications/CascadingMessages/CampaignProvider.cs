/*
 * Supplies at most one cascading marketing campaign, and only for the weekly marketing trigger. It
 * walks a fixed, ordered table of staging operations and takes the campaign of the first operation
 * the staging engine allows to run. That campaign is built through the campaign factory with an
 * unbounded time window and a once-per-campaign schedule. Every other trigger, or a weekly trigger
 * where no operation can run, yields an empty collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Interface.Staging;
using Dalrotia.Spotlight.Service.Core.Staging;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Notifications.CascadingMessages
{
    [ExportEx(typeof(ISpecificCampaignProvider))]
    internal sealed class CampaignProvider : ISpecificCampaignProvider
    {
        private readonly ICampaignFactory _campaignFactory;
        private readonly IStagingEngine _staging;

        /// <summary>
        /// Table order is priority order: when several operations can run, the earliest entry wins.
        /// </summary>
        private readonly (StagingOperation op, CampaignInfo campaign)[] _stageCampaignMap =
        {
            // showing a specific campaign as per the stage criteria
            (StagingOperation.ShowTrialToYearlyCampaign, Campaigns.TrialToYearly),
            (StagingOperation.ShowDiscount2Campaign, Campaigns.Discount2),
            (StagingOperation.ShowAvProCampaign, Campaigns.AvPro),
        };

        public CampaignProvider(
            ICampaignFactory campaignFactory,
            IStagingEngine staging)
        {
            _campaignFactory = campaignFactory;
            _staging = staging;
        }

        public IReadOnlyCollection<ICampaign> GetCampaigns(Trigger trigger)
        {
            // The name match is exact and case-sensitive, so any other trigger name returns an
            // empty array without consulting the staging engine.
            if (trigger.Name != "spotlight_weekly_marketing_message")
            {
                return new ICampaign[]{};
            }

            return GetNextCampaignInfo()
                .Select(ToCampaign)
                .Match(campaign => new[] {campaign}, () => new ICampaign[] { });
        }

        private Maybe<CampaignInfo> GetNextCampaignInfo()
        {
            return _stageCampaignMap.Where(map => _staging.CanRun(map.op))
                .Select(map => map.campaign).FirstOrNone();
        }

        private ICampaign ToCampaign(CampaignInfo info)
        {
            // The MinValue-to-MaxValue interval means the configuration itself places no time
            // limit on the campaign.
            var configuration = new CampaignConfiguration(new TimeInterval(DateTimeOffset.MinValue, DateTimeOffset.MaxValue), ScheduleType.OncePerCampaign, null);

            return _campaignFactory.Create(configuration, info);
        }

        private static class Campaigns
        {
            /// <summary>
            /// Campaigns created here without an explicit variant get the variant "default".
            /// </summary>
            private static CampaignInfo Create(string name, string variant = "default") =>
                new CampaignInfo(name, variant);

            public static readonly CampaignInfo TrialToYearly = Create("trial_to_yearly");
            public static readonly CampaignInfo Discount2 = Create("discount_2");
            public static readonly CampaignInfo AvPro = Create("cascading_avpro");
        }
    }
}
