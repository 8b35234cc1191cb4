using Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels.Dashboard;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.Views
{
    [ExportEx]
    internal partial class VpnDashboard
    {
        public VpnDashboard(VpnDashboardViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
