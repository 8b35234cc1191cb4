using System.Windows.Input;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.ModalDialog
{
    /// <summary>
    /// Asks before the firewall is turned off; the turn-off button closes with Yes (Confirmed).
    /// </summary>
    [ExportEx]
    [TransientReuse]
    internal sealed class TurnOffConfirmationViewModel : ModalDialogViewModelBase
    {
        private readonly IImagePathProvider _imagePathProvider;

        public TurnOffConfirmationViewModel(IImagePathProvider imagePathProvider)
        {
            _imagePathProvider = imagePathProvider;
            Buttons.AddRange(new[]
            {
                new MessageBoxButtonInfo
                {
                    AutomationId = "AID_TurnOff",
                    Command = PrimaryButtonCommand,
                    CaptionLocId = "FirewallSdkTurnOffDialogTurnOffBtn",
                    Style = ButtonStyle.Primary
                },
                new MessageBoxButtonInfo
                {
                    AutomationId = "AID_Cancel",
                    Command = SecondaryButtonCommand,
                    CaptionLocId = "FirewallSdkTurnOffDialogCancelBtn",
                    Style = ButtonStyle.Secondary
                }
            });
        }

        /// <summary>
        /// Shown through IMessageBox with its title and text; no preset dialog stands for it.
        /// </summary>
        public override MessageBoxDialog Dialog => MessageBoxDialog.Custom;

        public override object Image => _imagePathProvider.GetImagePath("imgStatusAlert");

        public ICommand PrimaryButtonCommand => GetCommand(nameof(PrimaryButtonCommand),
            () => RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.Yes)));

        public ICommand SecondaryButtonCommand => GetCommand(nameof(SecondaryButtonCommand),
            () => RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.Cancel)));
    }
}
