using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.Views
{
    [ExportEx]
    internal partial class FirewallStatus
    {
        public FirewallStatus(FirewallStatusViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
