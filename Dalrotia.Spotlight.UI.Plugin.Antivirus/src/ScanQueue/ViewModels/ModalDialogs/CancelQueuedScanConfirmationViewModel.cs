/*
 * Confirmation dialog for cancelling a queued scan. It offers a caption-only cancel button and a
 * primary keep button, and each one closes the dialog with the result the caller reads: Ok for
 * cancel and No for keep.
 */
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs;
using DryIocAttributes;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.ViewModels.ModalDialogs
{
    [ExportEx(typeof(ICancelQueuedScanConfirmationViewModel))]
    public class CancelQueuedScanConfirmationViewModel : ModalDialogViewModelBase, ICancelQueuedScanConfirmationViewModel
    {
        private readonly IImagePathProvider _imagePathProvider;

        public CancelQueuedScanConfirmationViewModel(IImagePathProvider imagePathProvider)
        {
            _imagePathProvider = imagePathProvider;
            // Building the button list reads the CancelCommand and KeepCommand getters, so both
            // commands are obtained from GetCommand during construction. The keep button has the
            // primary style, which marks it as the main choice rather than cancelling.
            Buttons.AddRange(new MessageBoxButtonInfo[]
            {
                new MessageBoxButtonInfo
                {
                    AutomationId = "AID_Cancel",
                    Command = CancelCommand,
                    CaptionLocId = "ActiveScansCancelBtnLabel",
                    Style = ButtonStyle.CaptionOnly
                },
                new MessageBoxButtonInfo
                {
                    AutomationId = "AID_KeepScanning",
                    Command = KeepCommand,
                    CaptionLocId = "ActiveScansCancelQueuedScanKeepBtnLabel",
                    Style = ButtonStyle.Primary
                }
            });
        }

        /// <summary>
        /// Closes with Ok, which the caller takes as confirmation to cancel the scan.
        /// </summary>
        public ICommand CancelCommand => GetCommand(nameof(CancelCommand), () =>
        {
            RaiseDialogClosed(new Dalrotia.Spotlight.UI.Common.EventArgs.ModalDialogResultEventArgs(Common.EventArgs.ModalDialogResult.Ok, null));
        });

        public ICommand KeepCommand => GetCommand(nameof(KeepCommand), () =>
        {
            // Closes with No, the result that differs from the Ok sent by the cancel button.
            RaiseDialogClosed(new Dalrotia.Spotlight.UI.Common.EventArgs.ModalDialogResultEventArgs(Common.EventArgs.ModalDialogResult.No, null));
        });

        public override MessageBoxDialog Dialog => MessageBoxDialog.TripleOptions;
        /// <summary>
        /// The image path is resolved through the provider on every read and is not cached here.
        /// </summary>
        public override object Image => _imagePathProvider.GetImagePath("imgStatusInfo");
    }
}
