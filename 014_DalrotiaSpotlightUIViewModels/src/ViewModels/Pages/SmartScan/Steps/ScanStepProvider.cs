using System;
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
        /// Feature names are this prefix followed by the IssueType name, so renaming an enum member
        /// changes the feature it checks.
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

        private Boolean IsAvailable(IssueType issueType)
        {
            return _featureSet.IsAvailable($"{FeatureSmartScanPrefix}{issueType}");
        }
    }
}
