/*
 * Hosts the main VPN view and binds it to the VpnViewModel injected by the container.
 */
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels;
using System.Windows.Controls;
using IContainer = DryIoc.IContainer;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.Views
{
    /// <summary>
    /// Interaction logic for Vpn.xaml
    /// </summary>
    [DryIocAttributes.ExportEx]
    public partial class Vpn : UserControl
    {
        public Vpn(VpnViewModel viewModel)
        {
            // DataContext is set before InitializeComponent, so the XAML's bindings resolve
            // against the view model as soon as it loads.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
