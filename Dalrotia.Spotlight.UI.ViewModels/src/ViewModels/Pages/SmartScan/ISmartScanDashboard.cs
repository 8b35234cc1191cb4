using Dalrotia.Spotlight.Core.Ui.Foundation;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan
{
    /// <summary>
    /// The smart scan dashboard, the default page of the Status category.
    /// </summary>
    public interface ISmartScanDashboard : IViewModel
    {
    }
}
