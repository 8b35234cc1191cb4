/*
 * Registers a stage that is running while the recently-installed condition holds and inactive
 * otherwise. It bypasses the shared evaluation strategy, so pause conditions and stored pause
 * reasons play no part, and it allows no staging operation in either state.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Staging;
using Dalrotia.Spotlight.Service.Core.Staging.Stages.StartPage.Conditions;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.StartPage
{
    [ExportEx(typeof(IStage))]
    internal class AfterStartPageStage : IStage
    {
        private readonly IRecentlyInstalledCondition _recentlyInstalledCondition;
        /// <summary>
        /// Both states are built once per type and the same instances are returned on every call.
        /// </summary>
        private static readonly State Running = State.GetRunning();
        private static readonly State Inactive = State.GetInactive();

        public AfterStartPageStage(IRecentlyInstalledCondition recentlyInstalledCondition)
        {
            _recentlyInstalledCondition = recentlyInstalledCondition;
        }
        
        public string Name => "AfterStartPageStage";

        public State Evaluate()
        {
            if (_recentlyInstalledCondition.IsMet() == false)
            {
                return Inactive;
            }
            return Running;
        }

        public bool Allows(StagingOperation operation, State state)
        {
            return false;
        }
    }
}
