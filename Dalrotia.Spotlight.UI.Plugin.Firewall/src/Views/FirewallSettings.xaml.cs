using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.Views
{
    [ExportEx]
    internal partial class FirewallSettings
    {
        public FirewallSettings(FirewallSettingsViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
