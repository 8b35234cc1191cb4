/*
 * Wraps "open the external VPN app" as a Prism DelegateCommand. When executed, it notifies the VPN
 * service that the GUI is opening from Spotlight, then starts the app UI.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Utils.Vpn;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Services;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.Tiles
{
    internal sealed class ExternalVpnCommand : DelegateCommand, IExternalVpnCommand
    {
        public ExternalVpnCommand(
            IVpnServiceClient vpnService,
            IVpnApp vpn,
            IMessageBox messageBox) : base(
        () =>
        {
            // The notification goes out before StartUi, so it is sent whether or not the start
            // succeeds; a false result from StartUi shows an error box instead.
            vpnService.GuiOpenedTrigger(new VpnGuiOpenedArgs { TriggerSource = GuiOpenSource.Spotlight });
            if (!vpn.StartUi(startWithSettings: false))
                messageBox.ShowError("", "");
        })
        {
        }
    }
}
