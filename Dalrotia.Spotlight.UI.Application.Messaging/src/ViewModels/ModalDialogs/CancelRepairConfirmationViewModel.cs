/*
 * Modal dialog that asks whether to cancel a repair, showing an alert image in the header and two
 * buttons. The constructor builds the button list from the two command properties. Choosing Go
 * back (the primary button) closes the dialog with ModalDialogResult.GoBack. The cancel-repair
 * button (the secondary button) closes it with ModalDialogResult.Skip, so confirming the
 * cancellation reports Skip rather than a result specific to cancelling.
 */
namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.ModalDialogs
{
    using System.Collections.Generic;
    using System.Windows.Input;
    using Dalrotia.Spotlight.Core.Ui.Resources;
    using Dalrotia.Spotlight.UI.Common.EventArgs;
    using Dalrotia.Spotlight.UI.Common.Interfaces;
    using Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs;
    using DryIocAttributes;

    /// <summary>
    ///     Cancel remediation dialog view model.
    /// </summary>
    [ExportEx]
    public class CancelRepairConfirmationViewModel : ModalDialogViewModelBase
    {
        /// <summary>
        /// Image is expression-bodied, so every read asks this provider for the alert image path
        /// again.
        /// </summary>
        private readonly IImagePathProvider _imagePathProvider;

        /// <summary>
        ///     Initializes a new instance of the
        ///     <see cref="CancelRepairConfirmationViewModel" /> class.
        /// </summary>
        /// <param name="imagePathProvider">
        ///     Image path provider.
        /// </param>
        public CancelRepairConfirmationViewModel(IImagePathProvider imagePathProvider)
        {
            _imagePathProvider = imagePathProvider;
            // Each button binds to one of the command properties below and takes its caption from
            // a localization ID rather than literal text. Only the Go back button is given the
            // primary style.
            var buttons = new List<MessageBoxButtonInfo>
            {
                new MessageBoxButtonInfo
                {
                    AutomationId = "AID_GoBack",
                    Command = PrimaryButtonCommand,
                    CaptionLocId = "NotificationCancelRepairConfirmationGoBackBtnLabel",
                    Style = ButtonStyle.Primary
                },
                new MessageBoxButtonInfo
                {
                    AutomationId = "AID_CancelRepair",
                    Command = SecondaryButtonCommand,
                    CaptionLocId = "NotificationCancelRepairConfirmationCancelBtnLabel",
                    Style = ButtonStyle.Secondary
                }
            };
            Buttons.AddRange(buttons);
        }

        /// <summary>
        ///     Gets Dialog identifier
        /// </summary>
        public override MessageBoxDialog Dialog => MessageBoxDialog.CancelRepairConfirmation;

        /// <summary>
        ///     Gets the header image.
        /// </summary>
        public override object Image => _imagePathProvider.GetImagePath("imgStatusAlert");

        /// <summary>
        ///     Gets the primary button command.
        /// </summary>
        public ICommand PrimaryButtonCommand => GetCommand(
            "PrimaryButtonCommand",
            () =>
                {
                    // GoBack is reported when the user chooses not to cancel the repair.
                    RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.GoBack));
                });

        /// <summary>
        ///     Gets the secondary button command.
        /// </summary>
        public ICommand SecondaryButtonCommand => GetCommand(
            "SecondaryButtonCommand",
            () =>
                {
                    // Skip is reported when the user confirms cancelling the repair.
                    RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.Skip));
                });
    }
}
