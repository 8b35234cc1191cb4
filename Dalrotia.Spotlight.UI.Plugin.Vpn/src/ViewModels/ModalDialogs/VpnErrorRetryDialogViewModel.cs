/*
 * Backs an error message box that offers Retry and Cancel. Each button's command raises
 * DialogClosed with the matching result (Retry or Cancel), so the code that opened the dialog can
 * decide whether to repeat the failed action. The dialog reports the Error kind and shows the
 * alert status image.
 */
using System.Windows.Input;
using Dalrotia.Spotlight.Core.Ui.Resources;
using DryIocAttributes;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels.ModalDialogs
{
    [ExportEx]
    public class VpnErrorRetryDialogViewModel : ModalDialogViewModelBase
    {
        private readonly IImagePathProvider _imagePathProvider;

        public VpnErrorRetryDialogViewModel(IImagePathProvider imagePathProvider)
        {
            _imagePathProvider = imagePathProvider;
            // Retry is added first with the Primary style and Cancel second with Secondary. The
            // caption ids are VPN-specific localization keys, not the generic "Ok".
            Buttons.AddRange(new[]
            {
                new MessageBoxButtonInfo
                {
                    AutomationId = "AID_Retry",
                    Command = RetryButtonCommand,
                    CaptionLocId = "VpnErrorMessageBtnTextRetry",
                    Style = ButtonStyle.Primary
                },
                new MessageBoxButtonInfo
                {
                    AutomationId = "AID_Cancel",
                    Command = CancelButtonCommand,
                    CaptionLocId = "VpnErrorMessageBtnTextCancel",
                    Style = ButtonStyle.Secondary
                }
            });
        }

        /// <summary>
        /// Closing with Retry is the only way this dialog signals that the caller should try again.
        /// </summary>
        public ICommand RetryButtonCommand
            => GetCommand(nameof(RetryButtonCommand),
                () => RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.Retry)));

        public ICommand CancelButtonCommand
            => GetCommand(nameof(CancelButtonCommand),
                () => RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.Cancel)));


        public override MessageBoxDialog Dialog => MessageBoxDialog.Error;

        public override object Image => _imagePathProvider.GetImagePath("imgStatusAlert");
    }
}
