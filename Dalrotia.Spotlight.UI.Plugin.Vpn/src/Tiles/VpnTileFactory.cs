/*
 * Builds the VPN tile and picks which command it runs. When the VPN settings say the VPN is
 * integrated, clicking the tile navigates to VpnViewModel inside this UI. Otherwise the tile gets
 * an external command from the injected factory. The choice is made once, at CreateTile time.
 */
using Dalrotia.Spotlight.Common.Utils.Vpn;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.Tiles
{
    internal sealed class VpnTileFactory
    {
        private readonly IVpnSettings _vpnSettings;
        private readonly INavigationCommandFactory _navigationCommandFactory;
        private readonly IFactory<IExternalVpnCommand> _externalCommandFactory;

        public VpnTileFactory(
            IVpnSettings vpnSettings,
            INavigationCommandFactory navigationCommandFactory,
            IFactory<IExternalVpnCommand> externalCommandFactory)
        {
            _vpnSettings = vpnSettings;
            _navigationCommandFactory = navigationCommandFactory;
            _externalCommandFactory = externalCommandFactory;
        }

        public ITile CreateTile()
        {
            return new VpnTile(CreateVpnCommand());
        }

        private ICommand CreateVpnCommand()
        {
            // IsIntegrated is read only here, so a tile created earlier keeps its command even if
            // the setting changes later; call CreateTile again to pick up a new setting.
            if (!_vpnSettings.IsIntegrated)
            {
                return _externalCommandFactory.Create();
            }

            return _navigationCommandFactory.Create<VpnViewModel>();
        }
    }
}
