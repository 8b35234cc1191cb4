using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.ModalDialog
{
    /// <summary>
    /// Asks before the firewall is turned off; the turn-off button closes with Yes (Confirmed).
    /// </summary>
    [ExportEx]
    [TransientReuse]
    internal sealed class TurnOffConfirmationViewModel : ConfirmationViewModelBase
    {
        public TurnOffConfirmationViewModel(IImagePathProvider imagePathProvider)
            : base(imagePathProvider, "AID_TurnOff", "FirewallSdkTurnOffDialogTurnOffBtn",
                "FirewallSdkTurnOffDialogCancelBtn", ModalDialogResult.Yes)
        {
        }
    }
}
