using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Services;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.SmartScanFindings
{
    /// <summary>
    /// An advanced scan a free user could run: it has no finding of its own, only its issue type
    /// and its LansazoSmartScanPotential{Name} text.
    /// </summary>
    public class LansazoPotentialFindingViewModel : FindingViewModelBase
    {
        private static readonly Dictionary<IssueType, string> Names = new Dictionary<IssueType, string>
        {
            [IssueType.IdentityAssistantInactive] = "Identity",
            [IssueType.JunkFiles] = "Junk",
            [IssueType.OutdatedSoftware] = "OutdatedApps",
            [IssueType.PrivacySettings] = "Privacy",
            [IssueType.StartupIssues] = "Startup"
        };

        public LansazoPotentialFindingViewModel(IssueType issueType, ITelemetryServiceClient telemetryService, ITranslator translator)
            : base(new Finding(issueType, 0, Severity.None, 0), null, telemetryService, translator)
        {
        }

        protected override string LookupTranslation()
        {
            return Translation.Translate("LansazoSmartScanPotential" + Names[IssueType]);
        }
    }
}
