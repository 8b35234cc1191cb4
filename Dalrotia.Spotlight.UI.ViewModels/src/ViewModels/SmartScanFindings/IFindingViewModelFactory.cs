using Dalrotia.Spotlight.Common.Interface.Issues;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.SmartScanFindings
{
    /// <summary>
    /// Builds the view models of the findings shown on the smart scan pages.
    /// </summary>
    public interface IFindingViewModelFactory
    {
        ScanFindingViewModel CreateScanResult(Finding finding, bool isVisibleInScanResults);

        FixedFindingViewModel CreateFixedResult(Finding finding, bool isFixed, bool rebootRequired);
    }
}
