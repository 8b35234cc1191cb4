/*
 * Wraps VPN connect actions in a trade-compliance check. It gets the compliance status for
 * VpnFeature.Connect once, in the constructor, as a reactive property. Every Guard or GuardAsync
 * call reads that property's current value. If the value is Embargoed, the guard shows an info
 * message box and skips the action; otherwise it runs the action. Dispose releases the reactive
 * property.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Feature;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels.ModalDialogs;
using DryIocAttributes;
using System;
using System.Threading.Tasks;
using IContainer = DryIoc.IContainer;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.TradeCompliance
{
    [ExportEx(typeof(IVpnConnectGuard))]
    internal sealed class VpnConnectGuard : IVpnConnectGuard
    {
        private readonly UI.Common.Interfaces.IMessageBox _messageBox;
        private readonly Lazy<VpnInfoDialogViewModel> _infoDialog;
        private readonly ITranslator _translator;
        private readonly IReactiveProperty<TradeComplianceStatus> _tradeComplianceStatus;

        public VpnConnectGuard(
            IFeatureTradeComplianceStatusProvider tradeCompliance,
            UI.Common.Interfaces.IMessageBox messageBox,
            Lazy<VpnInfoDialogViewModel> infoDialog,
            ITranslator translator
        )
        {
            _translator = translator;
            _messageBox = messageBox;
            _infoDialog = infoDialog;
            // The property is obtained once and kept, so each guard call sees the latest status
            // without querying the provider again.
            _tradeComplianceStatus = tradeCompliance.GetStatus(VpnFeature.Connect);
        }

        public async Task GuardAsync(Func<Task> guardedAction)
        {
            if (ShowMessageBoxIfEmbargoed())
            {
                return;
            }

            // The action is awaited directly, so its exceptions reach the caller of GuardAsync.
            await guardedAction();
        }

        public void Guard(Action guardedAction)
        {
            if (ShowMessageBoxIfEmbargoed())
            {
                return;
            }

            guardedAction();
        }

        public void Dispose()
        {
            _tradeComplianceStatus.Dispose();
        }

        /// <summary>
        /// Returns true when the action must be blocked, after the dialog has been shown; returns
        /// false without side effects for any other status.
        /// </summary>
        private bool ShowMessageBoxIfEmbargoed()
        {
            if (_tradeComplianceStatus.Value != TradeComplianceStatus.Embargoed)
            {
                return false;
            }

            // The dialog view model is Lazy, so it is built only the first time an embargo
            // actually blocks an action. The description text gets the translated "CountryIndia"
            // string inserted into it.
            _messageBox.Show(_infoDialog.Value,
                _translator.Translate("VpnEmbargoOverlayTitle"),
                _translator.TranslateFormat("VpnEmbargoOverlayDescription", _translator.Translate("CountryIndia")),
                null);

            return true;
        }
    }
}
