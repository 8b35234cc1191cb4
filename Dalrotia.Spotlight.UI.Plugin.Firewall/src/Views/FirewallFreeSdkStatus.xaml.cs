using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.Views
{
    [ExportEx]
    internal partial class FirewallFreeSdkStatus
    {
        public FirewallFreeSdkStatus(FirewallFreeSdkStatusViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
