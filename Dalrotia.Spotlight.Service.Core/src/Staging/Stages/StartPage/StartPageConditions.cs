/*
 * Gathers the seven conditions that must all be met before the start page stage can be anything
 * but inactive; the container supplies each one and they reach the base enumerable in the order
 * listed.
 */
using Dalrotia.Spotlight.Service.Core.Staging.Stages.Shared.Conditions;
using Dalrotia.Spotlight.Service.Core.Staging.Stages.StartPage.Conditions;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.StartPage
{
    [ExportEx(typeof(IStartPageConditions))]
    internal sealed class StartPageConditions : Enumerable<ICondition>, IStartPageConditions
    {
        /// <summary>
        /// The order of the base arguments is the order in which the evaluation strategy checks
        /// them, stopping at the first unmet one, so a condition placed earlier keeps the later
        /// ones from being asked.
        /// </summary>
        public StartPageConditions(
            IOldWelcomePageNotShownCondition oldWelcomePageNotShownCondition,
            IRecentlyInstalledOrWelcomePageNeverShownCondition recentlyInstalledOrWelcomePageNeverShownCondition,
            IResolveNeverStartedCondition resolveNeverStartedCondition,
            ISmartScanNeverStartedCondition smartScanNeverStartedCondition,
            ISoftwareUpdaterNeverStartedCondition swuNeverStartedCondition,
            IWelcomePageShownTooFewTimesCondition welcomePageShownTooFewTimesCondition,
            INoVpnExperimentCondition noVpnExperimentCondition)
            : base(oldWelcomePageNotShownCondition,
                   recentlyInstalledOrWelcomePageNeverShownCondition,
                   resolveNeverStartedCondition,
                   smartScanNeverStartedCondition,
                   swuNeverStartedCondition,
                   welcomePageShownTooFewTimesCondition,
                   noVpnExperimentCondition) { }
    }
}
