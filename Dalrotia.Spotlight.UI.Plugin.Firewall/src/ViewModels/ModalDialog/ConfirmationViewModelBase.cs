using System.Windows.Input;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.ModalDialog
{
    /// <summary>
    /// A firewall confirmation shown through IMessageBox with its title and text (no preset dialog
    /// stands for it): the primary button closes with the confirming result, the secondary one
    /// with Cancel.
    /// </summary>
    internal abstract class ConfirmationViewModelBase : ModalDialogViewModelBase
    {
        private readonly IImagePathProvider _imagePathProvider;
        private readonly ModalDialogResult _primaryResult;

        protected ConfirmationViewModelBase(IImagePathProvider imagePathProvider, string primaryAutomationId,
            string primaryCaptionLocId, string cancelCaptionLocId, ModalDialogResult primaryResult = ModalDialogResult.Ok)
        {
            _imagePathProvider = imagePathProvider;
            _primaryResult = primaryResult;
            Buttons.AddRange(new[]
            {
                new MessageBoxButtonInfo
                {
                    AutomationId = primaryAutomationId,
                    Command = PrimaryButtonCommand,
                    CaptionLocId = primaryCaptionLocId,
                    Style = ButtonStyle.Primary
                },
                new MessageBoxButtonInfo
                {
                    AutomationId = "AID_Cancel",
                    Command = SecondaryButtonCommand,
                    CaptionLocId = cancelCaptionLocId,
                    Style = ButtonStyle.Secondary
                }
            });
        }

        public override MessageBoxDialog Dialog => MessageBoxDialog.Custom;

        public override object Image => _imagePathProvider.GetImagePath("imgStatusAlert");

        public ICommand PrimaryButtonCommand => GetCommand(nameof(PrimaryButtonCommand),
            () => RaiseDialogClosed(new ModalDialogResultEventArgs(_primaryResult)));

        public ICommand SecondaryButtonCommand => GetCommand(nameof(SecondaryButtonCommand),
            () => RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.Cancel)));
    }
}
