using System.Windows.Input;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Installation
{
    /// <summary>
    /// Asks whether the running installation is to be cancelled: Yes cancels it, resume (No) lets
    /// it go on.
    /// </summary>
    [ExportEx]
    public class CancelInstallationConfirmationViewModel : ModalDialogViewModelBase
    {
        public CancelInstallationConfirmationViewModel()
        {
            Buttons.AddRange(new[]
            {
                new MessageBoxButtonInfo
                {
                    AutomationId = "AID_CancelInstallation",
                    Command = CancelInstallationCommand,
                    CaptionLocId = "InstallAvProgressPageCancelDialogYesCancel",
                    Style = ButtonStyle.CaptionOnly
                },
                new MessageBoxButtonInfo
                {
                    AutomationId = "AID_ResumeInstallation",
                    Command = ResumeCommand,
                    CaptionLocId = "InstallAvProgressPageCancelDialogResume",
                    Style = ButtonStyle.Primary
                }
            });
        }

        public ICommand CancelInstallationCommand => GetCommand(nameof(CancelInstallationCommand), () =>
        {
            RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.Yes, null));
        });

        public ICommand ResumeCommand => GetCommand(nameof(ResumeCommand), () =>
        {
            RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.No, null));
        });

        public override MessageBoxDialog Dialog => MessageBoxDialog.Custom;
    }
}
