/*
 * Confirmation dialog for stopping a scan that is already running. It has the same layout as the
 * queued-scan dialog, with only a different caption key for the keep button. The caption-only
 * cancel button closes with Ok, and the primary keep-scanning button closes with No.
 */
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs;
using DryIocAttributes;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.ViewModels.ModalDialogs
{
    [ExportEx(typeof(ICancelRunningScanConfirmationViewModel))]
    public class CancelRunningScanConfirmationViewModel : ModalDialogViewModelBase, ICancelRunningScanConfirmationViewModel
    {
        private readonly IImagePathProvider _imagePathProvider;
        public CancelRunningScanConfirmationViewModel(IImagePathProvider imagePathProvider)
        {
            _imagePathProvider = imagePathProvider;
            // Building the list reads the CancelCommand and KeepScanningCommand getters, so both
            // commands come from GetCommand while the constructor runs. The AutomationIds match
            // those of the queued-scan dialog.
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
                    Command = KeepScanningCommand,
                    CaptionLocId = "ActiveScansCancelRunningScanKeepScanningBtnLabel",
                    Style = ButtonStyle.Primary
                }
            });
        }
        
        /// <summary>
        /// Closes with Ok, which the caller takes as confirmation to stop the running scan.
        /// </summary>
        public ICommand CancelCommand => GetCommand(nameof(CancelCommand), () =>
        {
            RaiseDialogClosed(new Dalrotia.Spotlight.UI.Common.EventArgs.ModalDialogResultEventArgs(Common.EventArgs.ModalDialogResult.Ok, null));
        });
        public ICommand KeepScanningCommand => GetCommand(nameof(KeepScanningCommand), () =>
        {
            // No is the result that leaves the running scan going, as opposed to the Ok sent by
            // CancelCommand.
            RaiseDialogClosed(new Dalrotia.Spotlight.UI.Common.EventArgs.ModalDialogResultEventArgs(Common.EventArgs.ModalDialogResult.No, null));
        });

        public override MessageBoxDialog Dialog => MessageBoxDialog.TripleOptions;
        /// <summary>
        /// The path is looked up through the provider on each read rather than stored.
        /// </summary>
        public override object Image => _imagePathProvider.GetImagePath("imgStatusInfo");
    }
}
