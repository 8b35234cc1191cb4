using Dalrotia.Spotlight.UI.Common.ViewModels;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance
{
    /// <summary>
    /// The performance area, parent of the performance tools.
    /// </summary>
    public interface IPerformanceViewModel : IToolTilesProxyViewModel
    {
    }
}
