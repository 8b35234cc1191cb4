/*
 * Tracks whether the VPN license is Pro and offers an upsell command that is enabled only for
 * non-Pro licenses. Each license update sets IsPro and re-queries the command's CanExecute.
 * Running the command starts the upsell flow inside the connect guard.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.Plugin.Vpn.Models;
using Dalrotia.Spotlight.UI.Plugin.Vpn.TradeCompliance;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels.Dashboard
{
    [ExportEx(typeof(IVpnLicenseViewModel))]
    internal class VpnLicenseViewModel : DisposableViewModel, IVpnLicenseViewModel
    {
        private readonly IUpsellFlow _upsellFlow;
        private readonly AsyncCommand _showUpsellCommand;
        private readonly IVpnConnectGuard _vpnConnectGuard;
        private bool _isPro;

        public VpnLicenseViewModel(IVpnModel vpnModel, IUpsellFlow upsellFlow, IVpnConnectGuard vpnConnectGuard)
        {
            _upsellFlow = upsellFlow;
            _vpnConnectGuard = vpnConnectGuard;
            // CanExecute reads IsPro, so it must be re-queried after every license change, which
            // the subscription below does.
            _showUpsellCommand = new AsyncCommand(ShowUpsellAsync, () => !IsPro);

            AddAnchor(vpnModel.LicenseFeed.Subscribe(license =>
                {
                    IsPro = license.LicenseType == VpnLicenseType.Pro;
                    _showUpsellCommand.RaiseCanExecuteChanged();
                }));
        }

        public bool IsPro
        {
            get => _isPro;
            set => SetProperty(ref _isPro, value);
        }

        public ICommand ShowUpsellCommand => _showUpsellCommand;

        private async Task ShowUpsellAsync()
        {
            // Checked again here because callers can invoke Execute directly without consulting
            // CanExecute, as the dashboard does for the Upgrade action.
            if (IsPro)
            {
                return;
            }

            await _vpnConnectGuard.GuardAsync(() => _upsellFlow.RunAsync(UrlSource.VpnCheckoutTrafficLimit, "traffic_limit"));
        }
    }
}
