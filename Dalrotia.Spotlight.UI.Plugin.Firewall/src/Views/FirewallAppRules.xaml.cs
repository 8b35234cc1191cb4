using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.Views
{
    [ExportEx]
    internal partial class FirewallAppRules
    {
        public FirewallAppRules(FirewallAppRulesViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
