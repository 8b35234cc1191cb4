using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.Views
{
    [ExportEx]
    internal partial class FirewallSdkStatus
    {
        public FirewallSdkStatus(FirewallSdkStatusViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
