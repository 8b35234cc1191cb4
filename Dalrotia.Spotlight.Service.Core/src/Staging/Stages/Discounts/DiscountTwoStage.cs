/*
 * Stage for the second discount offer. Evaluate hands the stage name, the entry conditions, the
 * special-offer pause conditions and the lifetime to the shared evaluation strategy. Allows then
 * decides whether the discount-two operation may run in the resulting state.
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
    internal class DiscountTwoStage : IStage
    {
        private readonly IDiscountTwoLifetime _lifetime;
        private readonly IStageEvaluationStrategy _evaluationStrategy;
        private readonly IEnumerable<ICondition> _conditions;
        private readonly IEnumerable<IPauseCondition> _pauseConditions;
        private readonly ICampaignHistory _history;

        public DiscountTwoStage(
            IDiscountTwoConditions conditions,
            ISpecialOfferPauseConditions pauseConditions,
            IDiscountTwoLifetime lifetime,
            IStageEvaluationStrategy evaluationStrategy,
            ICampaignHistory history
        ) {
            _lifetime = lifetime;
            _evaluationStrategy = evaluationStrategy;
            _history = history;
            _conditions = conditions;
            _pauseConditions = pauseConditions;
        }

        public string Name => "DiscountTwoStage";

        public State Evaluate()
        {
            return _evaluationStrategy.Evaluate(Name, _conditions, _pauseConditions, _lifetime);
        }

        public bool Allows(StagingOperation operation, State state)
        {
            // The offer is allowed only while the state is running and before its first
            // impression. After "discount_2" is shown once, this check refuses further showings,
            // while the lifetime condition can still hold for 30 days after the last showing.
            return operation == StagingOperation.DiscountTwoOperation && state.IsRunning && _history.GetImpressions("discount_2") == 0;
        }
    }
}
