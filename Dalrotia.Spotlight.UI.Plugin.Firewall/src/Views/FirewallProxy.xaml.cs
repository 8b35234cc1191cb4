using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.Views
{
    [ExportEx]
    internal partial class FirewallProxy
    {
        public FirewallProxy(FirewallProxyViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
