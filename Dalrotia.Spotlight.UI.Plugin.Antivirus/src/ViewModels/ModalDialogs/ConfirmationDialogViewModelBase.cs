using System.Windows.Input;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.ModalDialogs
{
    /// <summary>
    /// Asks whether the selected quarantine items are to be acted on: the primary button closes with Yes, which the
    /// caller takes as confirmation; Cancel closes with No.
    /// </summary>
    public abstract class ConfirmationDialogViewModelBase : ModalDialogViewModelBase
    {
        protected ConfirmationDialogViewModelBase(string confirmAutomationId, string confirmCaptionLocId)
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
                    AutomationId = confirmAutomationId,
                    Command = ConfirmCommand,
                    CaptionLocId = confirmCaptionLocId,
                    Style = ButtonStyle.Primary
                }
            });
        }

        public ICommand ConfirmCommand => GetCommand(nameof(ConfirmCommand),
            () => RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.Yes, null)));

        public ICommand CancelCommand => GetCommand(nameof(CancelCommand),
            () => RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.No, null)));

        public override MessageBoxDialog Dialog => MessageBoxDialog.Custom;
    }
}
