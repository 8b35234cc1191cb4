/*
 * An empty view model exported through MEF's Export attribute; everything it has comes from
 * ViewModel.
 */
namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
    using System.ComponentModel.Composition;
    using Dalrotia.Spotlight.UI.Common.ViewModels;

    [Export]
    public class DesktopToMobileTabViewModel : ViewModel
    {
    }
}
