/*
 * Builds the smart-scan step list from a fixed table of step definitions. Each definition's issue
 * types are filtered by what the issue-type provider supports and by a feature flag for each type.
 * Definitions left empty are dropped, and the rest become ScanStep objects in table order, with
 * title and fun-fact text keys. The visibility of each step is decided once, here, against the
 * main licence, and the result is wrapped in a ScanStepCollection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.Steps
{
    [ExportEx(typeof(IScanStepProvider))]
    public class ScanStepProvider : IScanStepProvider
    {
        /// <summary>
        /// Joined with the issue type's enum name to form a feature key; for example, JunkFiles
        /// gives FeatureSmartScanJunkFiles.
        /// </summary>
        private const string FeatureSmartScanPrefix = "FeatureSmartScan";

        private readonly IIssueTypeProvider _issueTypeProvider;
        private readonly ILicenseServiceClient _licenseServiceClient;
        private readonly IIssueTypeVisibilityProvider _issueTypeVisibilityProvider;
        private readonly IFeatureSet _featureSet;
        private readonly IImagePathProvider _imagePathProvider;
        private readonly ILogger _logger = LoggerFactory.GetLogger<ScanStepProvider>();

        public ScanStepProvider(IIssueTypeProvider issueTypeProvider,
            ILicenseServiceClient licenseServiceClient,
            IIssueTypeVisibilityProvider issueTypeVisibilityProvider,
            IFeatureSet featureSet,
            IImagePathProvider imagePathProvider)
        {
            _issueTypeProvider = issueTypeProvider;
            _licenseServiceClient = licenseServiceClient;
            _issueTypeVisibilityProvider = issueTypeVisibilityProvider;
            _featureSet = featureSet;
            _imagePathProvider = imagePathProvider;
        }

        /// <summary>
        /// The steps in the order they run; the text keys are SmartscanProgress{Name} and
        /// SmartscanProgressFunfact{Name}0.
        /// </summary>
        private static readonly (string Name, IssueType[] IssueTypes)[] StepDefinitions =
        {
            ("Viruses", new[] { IssueType.Malware }),
            ("Performanceissues", new[] { IssueType.JunkFiles, IssueType.RegistryIssues, IssueType.StartupIssues }),
            ("Privacyissues", new[] { IssueType.BrowserCookies, IssueType.PrivacySettings }),
            ("Networkthreats", new[] { IssueType.UnsecureWifi, IssueType.DalrotiaFirewallDisabled }),
            ("Outdatedsoftware", new[] { IssueType.OutdatedSoftware }),
            ("Passwords", new[] { IssueType.BrowserCredentials, IssueType.IdentityAssistantInactive })
        };

        /// <summary>
        /// A step covers the issue types of its definition that the product scans for and that
        /// are available; a step left with none is dropped. It is shown when any of its issue
        /// types is visible during the scan for the main licence.
        /// </summary>
        public ScanStepCollection GetScanSteps()
        {
            // Both lookups happen once per call, so every step in the result is judged against the
            // same supported set and licence.
            var supportedIssueTypes = _issueTypeProvider.GetSupportedIssueTypes();
            // The null-conditional makes mainLicense null when there is no main licence; that null
            // is passed on to the visibility check unchanged.
            var mainLicense = _licenseServiceClient.GetMainLicense()?.License;

            var steps = StepDefinitions
                .Select(definition => (definition.Name, IssueTypes: definition.IssueTypes
                    .Where(issueType => supportedIssueTypes.Contains(issueType) && IsAvailable(issueType))
                    .ToArray()))
                .Where(step => step.IssueTypes.Any())
                .Select(step => new ScanStep(step.IssueTypes,
                    step.IssueTypes.Any(issueType => _issueTypeVisibilityProvider.IsVisibleDuringScan(issueType, mainLicense)))
                {
                    // For the Viruses definition this yields SmartscanProgressViruses and
                    // SmartscanProgressFunfactViruses0.
                    TitleLocId = $"SmartscanProgress{step.Name}",
                    FunFactLocId = $"SmartscanProgressFunfact{step.Name}0"
                })
                .ToList();

            // Only the title keys of the kept steps are logged, which shows which definitions
            // survived filtering.
            _logger.Debug("Smart scan steps: {Steps}", string.Join(", ", steps.Select(step => step.TitleLocId)));
            return new ScanStepCollection(steps);
        }

        private Boolean IsAvailable(IssueType issueType)
        {
            // The feature set decides for each issue type; a type that is supported but not
            // available here is removed from its step.
            return _featureSet.IsAvailable($"{FeatureSmartScanPrefix}{issueType}");
        }
    }
}
