using System.Windows.Input;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.ModalDialogs
{
    /// <summary>
    /// Asks whether the selected quarantine items are to be deleted: the primary button closes with Yes, which the caller
    /// takes as confirmation; Cancel closes with No.
    /// </summary>
    [ExportEx]
    public class DeleteCancelDialogViewModel : ModalDialogViewModelBase
    {
        public DeleteCancelDialogViewModel()
        {
            Buttons.AddRange(new[]
            {
                new MessageBoxButtonInfo
                {
                    AutomationId = "AID_Cancel",
                    Command = CancelCommand,
                    CaptionLocId = "Cancel",
                    Style = ButtonStyle.CaptionOnly
                },
                new MessageBoxButtonInfo
                {
                    AutomationId = "AID_Delete",
                    Command = ConfirmCommand,
                    CaptionLocId = "AvQuarantineDelete",
                    Style = ButtonStyle.Primary
                }
            });
        }

        public ICommand ConfirmCommand => GetCommand(nameof(ConfirmCommand), () =>
        {
            RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.Yes, null));
        });

        public ICommand CancelCommand => GetCommand(nameof(CancelCommand), () =>
        {
            RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.No, null));
        });

        public override MessageBoxDialog Dialog => MessageBoxDialog.Custom;
    }
}
