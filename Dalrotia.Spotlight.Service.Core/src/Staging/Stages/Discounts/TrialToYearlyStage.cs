/*
 * Stage for the trial-to-yearly offer. Evaluate passes the name, the entry conditions, the
 * special-offer pause conditions and the lifetime to the shared evaluation strategy. Allows then
 * limits the offer to at most two showings, with the second coming more than 7 days after the
 * first.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Staging;
using Dalrotia.Spotlight.Service.Core.Notifications;
using Dalrotia.Spotlight.Service.Core.Staging.Stages.Discounts.Lifetime;
using Dalrotia.Spotlight.Service.Core.Staging.Stages.Shared.PauseConditions;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Discounts
{
    [ExportEx(typeof(IStage))]
    internal class TrialToYearlyStage : IStage
    {
        private const string TrialToYearly = "trial_to_yearly";
        private readonly ITrialToYearlyLifetime _lifetime;
        private readonly IStageEvaluationStrategy _evaluationStrategy;
        private readonly IEnumerable<ICondition> _conditions;
        private readonly IEnumerable<IPauseCondition> _pauseConditions;
        private readonly ICampaignHistory _campaignHistory;

        public TrialToYearlyStage(
            ITrialToYearlyConditions conditions,
            ISpecialOfferPauseConditions pauseConditions,
            ITrialToYearlyLifetime lifetime,
            IStageEvaluationStrategy evaluationStrategy,
            ICampaignHistory campaignHistory
        )
        {
            _lifetime = lifetime;
            _evaluationStrategy = evaluationStrategy;
            _campaignHistory = campaignHistory;
            _conditions = conditions;
            _pauseConditions = pauseConditions;
        }

        public string Name => "TrialToYearlyStage";

        public State Evaluate()
        {
            return _evaluationStrategy.Evaluate(Name, _conditions, _pauseConditions, _lifetime);
        }

        public bool Allows(StagingOperation operation, State state)
        {
            // Cases for a running state and the matching operation: 0 impressions passes; 1
            // impression last shown 3 days ago fails, while 9 days ago passes; 2 or more
            // impressions always fail.
            return operation == StagingOperation.TrialToYearlyOperation && state.IsRunning && (WasNeverShown() || WasShownOnceAndMoreThan7DaysAgo());
        }

        private bool WasNeverShown()
        {
            return _campaignHistory.GetImpressions(TrialToYearly) == 0;
        }

        private bool WasShownOnceAndMoreThan7DaysAgo()
        {
            return WasShownOnlyOnce() && WasShownMoreThan7DaysAgo();
        }

        private bool WasShownOnlyOnce()
        {
            return _campaignHistory.GetImpressions(TrialToYearly) == 1;
        }

        private bool WasShownMoreThan7DaysAgo()
        {
            // With no record for the campaign, the showing is treated as long enough ago, so the
            // check passes.
            return _campaignHistory.GetRecord(TrialToYearly).WasLastShownMoreThan(7).ValueOr(true);
        }
    }
}
