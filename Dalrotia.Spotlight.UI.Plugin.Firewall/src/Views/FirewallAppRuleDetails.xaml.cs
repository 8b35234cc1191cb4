using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.Views
{
    [ExportEx]
    internal partial class FirewallAppRuleDetails
    {
        public FirewallAppRuleDetails(FirewallAppRuleDetailsViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
