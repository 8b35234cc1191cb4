/*
 * Supplies the URL parameters for the "TrialToYearlyStage" stage by overriding the
 * StageUrlParametersProviderBase hooks. The general_trial_offer parameter is added only once
 * "trial_to_yearly" has at least one impression, and none are added during a pause. After a pause
 * the default rule applies, unless a trial-license or marketing-campaign pause reason is present.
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
    internal class TrialToYearlyStageUrlProvider : StageUrlParametersProviderBase
    {
        private readonly ICampaignHistory _campaignHistory;

        public TrialToYearlyStageUrlProvider(ICampaignHistory campaignHistory)
        {
            _campaignHistory = campaignHistory;
        }

        public override string StageName => "TrialToYearlyStage";
        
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
            new UrlParameter("general_trial_offer", "cascading")
        };

        protected override IEnumerable<UrlParameter> GetDefaultUrlParameters()
        {
            const string campaign = "trial_to_yearly";
            var hasBeenShownBefore = _campaignHistory.GetImpressions(campaign) > 0;

            // Before the first impression this returns an empty sequence, so no parameter is
            // added.
            return hasBeenShownBefore ? DefaultUrlParameters : Enumerable.Empty<UrlParameter>();
        }

        protected override IEnumerable<UrlParameter> GetPauseUrlParameters()
        {
            return Enumerable.Empty<UrlParameter>();
        }

        protected override IEnumerable<UrlParameter> GetAfterPauseUrlParameters(IEnumerable<PauseReason> pauseReason)
        {
            // Example: reasons {MarketingCampaign} give nothing. Other reasons fall back to the
            // impression-dependent defaults, which are also empty if the campaign was never shown.
            return !pauseReason.ContainsAny(PauseReasonsToStopShowingUrlParams)
                ? GetDefaultUrlParameters()
                : Enumerable.Empty<UrlParameter>();
        }
    }
}
