/*
 * Offers the AvIsec activation welcome page when staging permits the after-installation results
 * operation and the background scanner has at least one finding for a supported issue type. The
 * supported types are four fixed ones, plus shopping and mail when the licence has the matching
 * features. The class also exposes that list through a second exported interface.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Staging;
using Dalrotia.Spotlight.Common.Utils.Settings;

namespace Dalrotia.Spotlight.Common.Utils.StartPage.WelcomePage
{
    [ExportEx(typeof(IStartPageVariantLogic))]
    [ExportEx(typeof(IWelcomePageActivateAvIsecLogic))]
    public class WelcomePageActivateAvIsecLogic : IWelcomePageActivateAvIsecLogic, IStartPageVariantLogic
    {
        private readonly ILicenseFeatureProvider _licenseFeatureProvider;
        private readonly IBackgroundScannerServiceBase _backgroundScanner;
        private readonly IStagingServiceBase _stagingService;
        public WelcomePageActivateAvIsecLogic(ILicenseFeatureProvider licenseFeatureProvider,
            IBackgroundScannerServiceBase backgroundScanner,
            IStagingServiceBase stagingService = null)
        {
            _licenseFeatureProvider = licenseFeatureProvider;
            _backgroundScanner = backgroundScanner;
            _stagingService = stagingService;
        }

        public Maybe<StartPageType> GetStartPageType(ISettings userSettings)
        {
            // The && short-circuits, so the scanner is queried only when staging allows the
            // operation.
            return _stagingService.CanRun(new StagingCanRunArgs(){Operation =  StagingOperation.AvIsecResultsAfterInstallation}).CanRun 
                   && HasBackgroundScanResults()
                ? StartPageType.WelcomePageActivateAvIsec
                : Maybe<StartPageType>.None;
        }

        public List<IssueType> GetSupportedIssueTypes()
        {
            // A new list is built on every call, so callers may modify the result without
            // affecting later calls.
            List<IssueType> supportedIssueTypes = new List<IssueType>
            {
                IssueType.PrivacySettings,
                IssueType.OutdatedSoftware,
                IssueType.BrowserCredentials,
                IssueType.BankingCard
            };
            if (_licenseFeatureProvider.HasFeature(LicenseFeature.SmartShopping))
            {
                supportedIssueTypes.Add(IssueType.Shopping);
            }
            if (_licenseFeatureProvider.HasFeature(LicenseFeature.SimpleMail))
            {
                supportedIssueTypes.Add(IssueType.Mail);
            }
            return supportedIssueTypes;
        }
        
        private bool HasBackgroundScanResults()
        {
            // No findings at all yields false. Otherwise the page is offered if any supported type
            // has a count above zero; for example, three Mail findings count only when the
            // SimpleMail feature adds Mail to the list.
            return _backgroundScanner
               .GetFindings()
               .Findings.Match(
                    findings => GetSupportedIssueTypes()
                       .Any(i => findings.GetValue(i) > 0),
                    () => false
                );
        }
    }
}
