using Dalrotia.Spotlight.UI.Common.ViewModels;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Privacy
{
    /// <summary>
    /// The privacy area, parent of the privacy tools.
    /// </summary>
    public interface IPrivacyViewModel : IToolTilesProxyViewModel
    {
    }
}
