/*
 * Binds the VPN welcome markup to a WelcomePageVpnViewModel that the DryIoc container injects,
 * setting it before the markup loads. The attribute declares a close-only title bar and a
 * collapsed left menu for this page.
 */
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;
using DryIocAttributes;
using System.Windows.Controls;
using Dalrotia.Spotlight.Core.Ui.TitleBar;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;


namespace Dalrotia.Spotlight.UI.Views.Pages
{
    /// <summary>
    /// Interaction logic for WelcomePageVpn.xaml
    /// </summary>
    [ExportEx]
    [PageConfiguration(TitleBarActions.CloseOnly, LeftMenuVisibility.Collapsed)]
    public partial class WelcomePageVpn : UserControl
    {
        public WelcomePageVpn(WelcomePageVpnViewModel dataContext)
        {
            this.DataContext = dataContext;
            InitializeComponent();
        }
    }
}
