/*
 * Supplies the URL parameters for the "DiscountTwoStage" stage by overriding the
 * StageUrlParametersProviderBase hooks. The offer parameter is added only once "discount_2" has at
 * least one impression, and none are added during a pause. After a pause the default rule applies,
 * unless a trial-license or marketing-campaign pause reason is present.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Staging;
using Dalrotia.Spotlight.Service.Core.Notifications;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Discounts.UrlParameterProviders
{
    [ExportEx(typeof(IStageUrlParametersProvider))]
    internal class DiscountTwoStageUrlProvider : StageUrlParametersProviderBase
    {
        private readonly ICampaignHistory _campaignHistory;

        public DiscountTwoStageUrlProvider(ICampaignHistory campaignHistory)
        {
            _campaignHistory = campaignHistory;
        }

        public override string StageName => "DiscountTwoStage";

        /// <summary>
        /// If either of these reasons appears in the pause reasons, the after-pause hook returns no
        /// parameters.
        /// </summary>
        private static readonly PauseReason[] PauseReasonsToStopShowingUrlParams =
        {
            PauseReason.TrialLicense,
            PauseReason.MarketingCampaign
        };

        private static readonly UrlParameter[] DefaultUrlParameters =
        {
            new UrlParameter("plans_offer", "ipm_cascading_40discount")
        };

        protected override IEnumerable<UrlParameter> GetDefaultUrlParameters()
        {
            const string campaign = "discount_2";
            var hasBeenShownBefore = _campaignHistory.GetImpressions(campaign) > 0;

            // Before the first impression this returns an empty sequence, so no plans_offer
            // parameter is added.
            return hasBeenShownBefore ? DefaultUrlParameters : Enumerable.Empty<UrlParameter>();
        }

        protected override IEnumerable<UrlParameter> GetPauseUrlParameters()
        {
            return Enumerable.Empty<UrlParameter>();
        }

        protected override IEnumerable<UrlParameter> GetAfterPauseUrlParameters(IEnumerable<PauseReason> pauseReason)
        {
            // Example: reasons {TrialLicense} give nothing. Reasons containing neither listed
            // value fall back to the impression-dependent defaults, which are also empty if the
            // campaign was never shown.
            return !pauseReason.ContainsAny(PauseReasonsToStopShowingUrlParams)
                ? GetDefaultUrlParameters()
                : Enumerable.Empty<UrlParameter>();
        }
    }
}
