/*
 * Chooses what the firewall tile's command opens. Create checks the IntegratedFirewall feature on
 * each call. When the feature is present it returns a navigation command to
 * FirewallProxyViewModel; otherwise it returns a command from the IOpenWindowsFirewallCommand
 * factory, which opens the system firewall control panel.
 */
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.Tiles
{
    internal sealed class OpenFirewallCommandFactory : IOpenFirewallCommandFactory
    {
        private readonly IReadOnlyProductFeatureSet _featureSet;
        private readonly INavigationCommandFactory _navigationCommandFactory;
        private readonly IFactory<IOpenWindowsFirewallCommand> _openWindowsFirewallCommandFactory;

        public OpenFirewallCommandFactory(
            IReadOnlyProductFeatureSet featureSet,
            INavigationCommandFactory navigationCommandFactory,
            IFactory<IOpenWindowsFirewallCommand> openWindowsFirewallCommandFactory
            )
        {
            _featureSet = featureSet;
            _navigationCommandFactory = navigationCommandFactory;
            _openWindowsFirewallCommandFactory = openWindowsFirewallCommandFactory;
        }

        public ICommand Create()
        {
            ICommand Integrated()
            {
                return _navigationCommandFactory.Create<FirewallProxyViewModel>();
            }

            ICommand WindowsFirewall()
            {
                return _openWindowsFirewallCommandFactory.Create();
            }

            // A missing or unknown (null) feature answer counts as false and falls through to the
            // system firewall.
            if (_featureSet.Contains("IntegratedFirewall").GetValueOrDefault())
                return Integrated();
            return WindowsFirewall();
        }
    }
}
