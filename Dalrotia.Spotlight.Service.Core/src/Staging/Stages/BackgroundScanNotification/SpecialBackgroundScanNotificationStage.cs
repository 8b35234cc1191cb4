/*
 * Stage that offers the special background-scan notification. Evaluate passes the stage name, the
 * four entry conditions, the special-offer pause conditions and the lifetime object to the shared
 * evaluation strategy. Allows then gates the notification operation on the resulting state.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Staging;
using Dalrotia.Spotlight.Service.Core.Notifications;
using Dalrotia.Spotlight.Service.Core.Staging.Stages.Shared.PauseConditions;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.BackgroundScanNotification
{
    [ExportEx(typeof(IStage))]
    internal class SpecialBackgroundScanNotificationStage : IStage
    {
        private readonly IEnumerable<ICondition> _conditions;
        private readonly IEnumerable<IPauseCondition> _pauseConditions;
        private readonly ISpecialBackgroundScanNotificationLifetime _lifetime;
        private readonly IStageEvaluationStrategy _evaluationStrategy;
        private readonly ICampaignHistory _history;

        public SpecialBackgroundScanNotificationStage(
            ISpecialBackgroundScanNotificationConditions conditions,
            ISpecialOfferPauseConditions pauseConditions,
            ISpecialBackgroundScanNotificationLifetime lifetime,
            IStageEvaluationStrategy evaluationStrategy,
            ICampaignHistory history)
        {
            _conditions = conditions;
            _pauseConditions = pauseConditions;
            _lifetime = lifetime;
            _evaluationStrategy = evaluationStrategy;
            _history = history;
        }

        public string Name => "SpecialBackgroundScanNotificationStage";

        public State Evaluate()
        {
            // The Name string matches the key the lifetime uses to read this stage's first
            // occurrence.
            return _evaluationStrategy.Evaluate(Name, _conditions, _pauseConditions, _lifetime);
        }

        public bool Allows(StagingOperation operation, State state)
        {
            // The check passes only for the background-scan notification operation, only while the
            // state is running, and only before the first impression of
            // "cascading_background_scan". Once that campaign is shown, this stage refuses further
            // showings even if the state is still running.
            return operation == StagingOperation.SpecialBackgroundScanNotificationOperation && state.IsRunning && _history.GetImpressions("cascading_background_scan") == 0;
        }
    }
}
