/*
 * Chooses which after-install page to show, but only when the command line asks for the
 * after-install page; otherwise it yields None. A bundle-specific page is tried first, then the
 * onboarding upsell page, with AfterInstallPage as the last fallback. The upsell needs an internet
 * connection, no pro main license, and membership in either the old experiment's control group or
 * the new onboarding experiment.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Antivirus;
using Dalrotia.Spotlight.Common.Utils.Bundle;
using Dalrotia.Spotlight.Common.Utils.Networking;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.DefaultPage
{
    [ExportEx(typeof(IAfterInstallPageVariantLogic), IfAlreadyExported.AppendNotKeyed)]
    public sealed class AfterInstallPageVariantLogic : IAfterInstallPageVariantLogic
    {
        private readonly ILicenseServiceBase _licenseService;
        private readonly ICommandLineArgs _commandLineArgs;
        private readonly IBundleVerifier _bundleVerifier;
        private readonly IInternetConnectionMonitor _connectionMonitor;
        private readonly IAntivirusFeature _antivirusFeature;
        private readonly IExperimentServiceClient _experimentService;

        public AfterInstallPageVariantLogic(
            ILicenseServiceBase licenseService,
            ICommandLineArgs commandLineArgs,
            IBundleVerifier bundleVerifier,
            IInternetConnectionMonitor connectionMonitor,
            IAntivirusFeature antivirusFeature,
            IExperimentServiceClient experimentService)
        {
            _licenseService = licenseService;
            _commandLineArgs = commandLineArgs;
            _bundleVerifier = bundleVerifier;
            _connectionMonitor = connectionMonitor;
            _antivirusFeature = antivirusFeature;
            _experimentService = experimentService;
        }

        public Maybe<DefaultPageType> GetPageVariant()
        {
            if (!_commandLineArgs.IsShowAfterInstallPage())
            {
                return Maybe.None;
            }

            return GetBundleSpecificPage()
                .ValueOrMaybe(GetOnboardingUpsellPage)
                .ValueOrMaybe(DefaultPageType.AfterInstallPage);
        }

        private Maybe<DefaultPageType> GetBundleSpecificPage()
        {
            // Bundles are checked in a fixed order: software updater, then VPN, then speedup. A
            // bundle that would match several checks gets the first matching page.
            if (_bundleVerifier.IsSoftwareUpdaterBundle())
            {
                return DefaultPageType.SwuAfterInstallPage;
            }

            if (_bundleVerifier.IsVpnBundle())
            {
                // A VPN bundle gets its own page only when the antivirus feature is unavailable.
                // Otherwise it returns None, which skips the speedup check and falls through to
                // the upsell check and then the generic page.
                if (!_antivirusFeature.IsAvailable)
                {
                    return DefaultPageType.VpnAfterInstallPage;
                }

                return Maybe<DefaultPageType>.None;
            }

            if (_bundleVerifier.IsSpeedupBundle())
            {
                return DefaultPageType.SpeedupAfterInstallPage;
            }

            return Maybe.None;
        }

        private Maybe<DefaultPageType> GetOnboardingUpsellPage()
        {
            // IsOnboardingUpsell is evaluated first, and the || short-circuits, so the experiment
            // service is queried only for an online user without a pro license. Example: an online
            // user with a free license, outside the old control group but inside
            // spotlightonboarding, gets OnboardingUpsell.
            if (!IsOnboardingUpsell() ||
					(!IsPartOfOldOnboardingExperimentControlGroup() && !IsPartOfNewOnboardingExperiment()))
            {
                return Maybe.None;
            }

            return DefaultPageType.OnboardingUpsell;
        }

        private bool IsOnboardingUpsell()
        {
            // If the connection status has no value, ValueOrDefault gives false, and the user is
            // not treated as an upsell candidate.
            if (_connectionMonitor.IsConnectedToInternet.ValueOrDefault())
            {
                // A missing main license or a null License makes the null-conditional chain null.
                // Null does not equal true, so such users count as upsell candidates, just like
                // non-pro users.
                return !(_licenseService.GetMainLicense()?.License?.IsPro() == true);
            }

            return false;
        }

        private bool IsPartOfOldOnboardingExperimentControlGroup()
        {
            var result = _experimentService.IsParticipantOf(new ExperimentArgs()
            {
                Id = "spotlightaiupsell1",
                Group = "control"
            });
            // A failed experiment query counts as not participating. Only a successful result
            // whose Data is true qualifies.
            return result.IsSuccess() && result.Data;
        }

        private bool IsPartOfNewOnboardingExperiment()
        {
            var result = _experimentService.IsParticipantOf(new ExperimentArgs()
            {
                Id = "spotlightonboarding"
            });
            return result.IsSuccess() && result.Data;
        }
    }
}
