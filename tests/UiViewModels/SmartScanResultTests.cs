using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Experiments;
using Dalrotia.Spotlight.Common.Utils.Localization;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common.Interface.Settings;
using Dalrotia.Spotlight.UI.Resources.ColorScheme;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.SmartScanResultItems;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.LansazoSmartScan;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.SmartScanFindings;
using Moq;
using Spotlight.Tests.UiCommon;
using Xunit;

namespace Spotlight.Tests.UiViewModels
{
    /// <summary>
    /// The smart scan pages' results, as the scanner hands them over, through the result, its
    /// detail store and the finding factory the program joins them with.
    /// </summary>
    public class SmartScanResultTests
    {
        private readonly List<IssueType> _supported = new List<IssueType> { IssueType.JunkFiles, IssueType.Malware, IssueType.RegistryIssues };
        private readonly Mock<IIssueTypeProvider> _issueTypes = new Mock<IIssueTypeProvider>();
        private readonly SmartScanResult _result;
        private readonly FindingViewModelFactory _factory;

        public SmartScanResultTests()
        {
            _issueTypes.Setup(p => p.GetSupportedIssueTypes()).Returns(() => _supported);
            var license = new Mock<ILicenseServiceClient>();
            license.Setup(l => l.GetMainLicense()).Returns(new LicenseResponse { License = new LicenseInformation() });
            var visibility = new Mock<IIssueTypeVisibilityProvider>();
            visibility.Setup(v => v.IsVisibleDuringScan(It.IsAny<IssueType>(), It.IsAny<LicenseInformation>())).Returns(true);
            var lansazo = new Mock<ILansazoSmartScanExperiment>();

            SmartScanResult result = null;
            _factory = new FindingViewModelFactory(new Lazy<ISmartScanResult>(() => result), new Lazy<ILansazoSmartScanContext>(() => null),
                Mock.Of<IFileSizeLocalizer>(), Mock.Of<ITelemetryServiceClient>(), new FakeTranslator(), Mock.Of<ILansazoScanStepProvider>(),
                Mock.Of<IColorSchemeSelector>(), lansazo.Object, Mock.Of<IAppResources>());
            result = new SmartScanResult(license.Object, Mock.Of<ICurrentUserSettings>(), _issueTypes.Object, visibility.Object, _factory);
            _result = result;
        }

        [Fact]
        public void Findings_ReplacedPerType_UnsupportedDropped_ZeroValuesNotFixed()
        {
            var changes = 0;
            _result.FindingsChanged += (s, e) => changes++;

            _result.UpdateFindings(new[] { new Finding(IssueType.JunkFiles, 500, Severity.Warning), new Finding(IssueType.Malware, 0, Severity.Ok) });
            _result.UpdateFindings(new[] { new Finding(IssueType.JunkFiles, 800, Severity.Warning), new Finding(IssueType.StartupIssues, 3, Severity.Warning) });

            Assert.Equal(2, changes);
            Assert.Equal(new[] { IssueType.Malware, IssueType.JunkFiles }, _result.AllFindings.Select(f => f.IssueType).ToArray());
            Assert.Equal(800UL, _result.AllFindings.Single(f => f.IssueType == IssueType.JunkFiles).Value);
            Assert.Equal(new[] { IssueType.JunkFiles }, _result.IssueTypesToResolve.ToArray());

            _supported.Remove(IssueType.JunkFiles);
            _issueTypes.Raise(p => p.SupportedIssueTypesChanged += null, EventArgs.Empty);
            Assert.Equal(new[] { IssueType.Malware }, _result.AllFindings.Select(f => f.IssueType).ToArray());
        }

        [Fact]
        public void Details_ExcludedOneByOne_ReduceTheSelection_UntilTheWholeTypeIsLeftOut()
        {
            _result.UpdateFindings(new[] { new Finding(IssueType.JunkFiles, 500, Severity.Warning) });
            var first = new Detail(IssueType.JunkFiles, "a", 200);
            var second = new Detail(IssueType.JunkFiles, "b", 300);
            _result.Details.AnnounceDetail(first);
            _result.Details.AnnounceDetail(second);

            _result.Details.ExcludeDetailExplicitly(first);
            Assert.Equal(300UL, _result.SelectedValue(IssueType.JunkFiles));
            Assert.Equal(new[] { "a" }, _result.IssuesToExclude);
            Assert.False(_result.IsFindingExcluded(IssueType.JunkFiles));

            _result.Details.ExcludeDetailExplicitly(second);
            Assert.True(_result.IsFindingExcluded(IssueType.JunkFiles));
            Assert.Empty(_result.FindingsSelectedForFixing);

            _result.Details.IncludeDetailExplicitly(first);
            Assert.False(_result.IsFindingExcluded(IssueType.JunkFiles));
            Assert.Equal(200UL, _result.SelectedValue(IssueType.JunkFiles));
        }

        [Fact]
        public void WholeType_ExcludedAndIncluded_MovesAllItsDetails()
        {
            _result.UpdateFindings(new[] { new Finding(IssueType.RegistryIssues, 7, Severity.Warning) });
            var detail = new Detail(IssueType.RegistryIssues, "r", 7);
            _result.Details.AnnounceDetail(detail);

            _result.ExcludeFindingExplicitly(IssueType.RegistryIssues);
            Assert.True(_result.Details.IsDetailExcluded(detail));
            Assert.Equal(7UL, _result.ExcludedValue(IssueType.RegistryIssues));

            _result.IncludeFindingExplicitly(IssueType.RegistryIssues);
            Assert.False(_result.Details.IsDetailExcluded(detail));
            Assert.Equal(new[] { IssueType.RegistryIssues }, _result.IssueTypesToResolve.ToArray());
        }

        [Fact]
        public void ExcludingATypeWithoutFinding_LeavesTheResultUsable()
        {
            _result.Clear();
            _result.ExcludeFindingExplicitly(IssueType.JunkFiles);
            _result.ExcludeFinding(IssueType.Malware, false);

            _result.UpdateFindings(new[] { new Finding(IssueType.RegistryIssues, 7, Severity.Warning) });
            Assert.False(_result.IsFindingExcluded(IssueType.RegistryIssues));
            Assert.Equal(new[] { IssueType.RegistryIssues }, _result.IssueTypesToResolve.ToArray());
        }

        [Fact]
        public void FixingResult_ListsResolvedWithValue_AndUnresolvedWithSeverity()
        {
            var fixing = new SmartFixingResult(_result, _factory);

            fixing.Update(
                new[] { new Finding(IssueType.JunkFiles, 500, Severity.Ok), new Finding(IssueType.Malware, 0, Severity.Ok) },
                new[] { new Finding(IssueType.RegistryIssues, 4, Severity.Warning), new Finding(IssueType.StartupIssues, 2, Severity.None) },
                true);

            Assert.True(fixing.RebootRequired);
            Assert.Equal(new[] { IssueType.JunkFiles }, fixing.ResolvedItems.Select(f => f.IssueType).ToArray());
            Assert.Equal(new[] { IssueType.RegistryIssues }, fixing.UnresolvedItems.Select(f => f.IssueType).ToArray());
        }

        private sealed class Detail : IScanIssueDetail
        {
            public Detail(IssueType issueType, string id, ulong size)
            {
                IssueType = issueType;
                Id = id;
                Size = size;
            }

            public IssueType IssueType { get; }
            public string Id { get; }
            public ulong Size { get; }
            public ulong Count => 1;
        }
    }
}
