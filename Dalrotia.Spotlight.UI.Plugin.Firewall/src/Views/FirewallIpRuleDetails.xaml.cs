using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.Views
{
    [ExportEx]
    internal partial class FirewallIpRuleDetails
    {
        public FirewallIpRuleDetails(FirewallIpRuleDetailsViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
