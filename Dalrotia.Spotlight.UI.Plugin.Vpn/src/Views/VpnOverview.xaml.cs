/*
 * Hosts the VPN overview view and binds it to the VpnOverviewViewModel that the container
 * supplies.
 */
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels;
using System.Windows.Controls;
using IContainer = DryIoc.IContainer;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.Views
{
    /// <summary>
    /// Interaction logic for VpnOverview.xaml
    /// </summary>
    [DryIocAttributes.ExportEx]
    public partial class VpnOverview : UserControl
    {
        public VpnOverview(VpnOverviewViewModel viewModel)
        {
            // Assigned before InitializeComponent so bindings find the view model when the XAML
            // loads.
            DataContext = viewModel;

            InitializeComponent();
        }
    }
}
