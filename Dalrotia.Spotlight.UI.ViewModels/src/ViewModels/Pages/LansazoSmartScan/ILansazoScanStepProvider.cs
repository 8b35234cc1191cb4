/*
 * Contract for walking an ordered list of scan steps by a current position.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.LansazoSmartScan
{
    public interface ILansazoScanStepProvider
    {
        List<ScanStep> GetAvailableSteps();
        ScanStep GetCurrentStep();
        void NextStep();
        void Reset();
    }
}
