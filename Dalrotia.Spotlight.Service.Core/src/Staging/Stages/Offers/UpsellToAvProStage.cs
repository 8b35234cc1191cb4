/*
 * Stage for the upsell-to-AvPro offer. Evaluate passes the name, the entry conditions, the
 * special-offer pause conditions and the lifetime to the shared evaluation strategy. Allows then
 * decides which of the two upsell operations may run in the resulting state.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Staging;
using Dalrotia.Spotlight.Service.Core.Notifications;
using Dalrotia.Spotlight.Service.Core.Staging.Stages.Shared.PauseConditions;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Offers
{
    [ExportEx(typeof(IStage))]
    internal sealed class UpsellToAvProStage : IStage
    {
        private readonly IEnumerable<ICondition> _conditions;
        private readonly IEnumerable<IPauseCondition> _pauseConditions;
        private readonly IUpsellToAvProLifetime _lifetime;
        private readonly IStageEvaluationStrategy _evaluationStrategy;
        private readonly ICampaignHistory _history;

        public UpsellToAvProStage(
            IUpsellToAvProConditions conditions,
            ISpecialOfferPauseConditions pauseConditions,
            IUpsellToAvProLifetime lifetime,
            IStageEvaluationStrategy evaluationStrategy,
            ICampaignHistory history
        ) {
            _lifetime = lifetime;
            _evaluationStrategy = evaluationStrategy;
            _history = history;
            _conditions = conditions;
            _pauseConditions = pauseConditions;
        }

        public string Name => "UpsellToAvProStage";

        public State Evaluate()
        {
            return _evaluationStrategy.Evaluate(Name, _conditions, _pauseConditions, _lifetime);
        }

        public bool Allows(StagingOperation operation, State state)
        {
            // UpsellToAvProOperation is allowed on every running state, even after impressions.
            // The launch operation additionally requires that "cascading_avpro" was never shown.
            // Any other operation, or a state that is not running, is refused.
            return state.IsRunning && (operation == StagingOperation.UpsellToAvProOperation || (operation == StagingOperation.UpsellToAvProLaunchOperation && WasNoIpmShown()));
        }

        private bool WasNoIpmShown()
        {
            return _history.GetImpressions("cascading_avpro") == 0;
        }
    }
}
