/*
 * Page exported to the container and tagged with a PageConfiguration naming the RemainingDaysAlert
 * title bar action and HideIfOnlyOnePage left menu visibility. Its injected view model becomes the
 * DataContext before the XAML loads.
 */
using Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.FenneRix;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;
using DryIocAttributes;
using Dalrotia.Spotlight.Core.Ui.TitleBar;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Views.FenneRix
{
    [ExportEx]
    [PageConfiguration(TitleBarActions.RemainingDaysAlert, LeftMenuVisibility.HideIfOnlyOnePage)]
    public partial class WelcomePageLicenseExpired
    {
        public WelcomePageLicenseExpired(WelcomePageLicenseExpiredViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
