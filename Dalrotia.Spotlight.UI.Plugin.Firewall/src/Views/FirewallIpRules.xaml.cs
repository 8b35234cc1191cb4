using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.Views
{
    [ExportEx]
    internal partial class FirewallIpRules
    {
        public FirewallIpRules(FirewallIpRulesViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
