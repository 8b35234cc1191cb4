/*
 * Gathers the six conditions that must all be met before the migrated pro user activation stage
 * can be anything but inactive: license kind, purchase before the base date, after-install page
 * shown, the two welcome-page-activate checks and the no-VPN-experiment check.
 */
using Dalrotia.Spotlight.Service.Core.Staging.Stages.Shared.Conditions;
using Dalrotia.Spotlight.Service.Core.Staging.Stages.WelcomePageActivate.Conditions;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.WelcomePageActivate
{
    [ExportEx(typeof(IMigratedProUserActivationConditions))]
    internal sealed class MigratedProUserActivationConditions : Enumerable<ICondition>,
                                                                IMigratedProUserActivationConditions
    {
        /// <summary>
        /// Order here is evaluation order; the license check runs first, so the registry and clock
        /// work of the purchase-date check is skipped for non-matching licenses.
        /// </summary>
        public MigratedProUserActivationConditions(
            IAvProOrIsecOrAosLicenseCondition avProOrIsecOrAosLicense,
            ILicensePurchasedBeforeBaseDateCondition licensePurchasedMoreThan60DaysAgo,
            IAfterInstallPageShownCondition afterInstallPageShown,
            IWelcomePageActivateShownTooFewTimesCondition welcomePageActivateShownTooFewTimes,
            IWelcomePageActivateShownRecently welcomePageActivateShownRecently,
            INoVpnExperimentCondition noVpnExperimentCondition)
            : base(avProOrIsecOrAosLicense,
                   licensePurchasedMoreThan60DaysAgo,
                   afterInstallPageShown,
                   welcomePageActivateShownTooFewTimes,
                   welcomePageActivateShownRecently,
                   noVpnExperimentCondition) { }
    }
}
