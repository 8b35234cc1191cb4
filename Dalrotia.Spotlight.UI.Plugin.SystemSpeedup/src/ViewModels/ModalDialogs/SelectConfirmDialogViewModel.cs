/*
 * View model for a modal Yes/No confirmation. It reports itself as the SelectConfirm dialog and
 * resolves its info image through the injected provider each time Image is read. Its two buttons
 * are set up in the constructor. Pressing a button raises the dialog-closed event with Primary for
 * Yes or Secondary for No, which is how the host learns the choice.
 */
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs;
using DryIocAttributes;
using System.Windows;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.ModalDialogs
{
    /// <summary>
    /// Yes/No select confirmation view model.
    /// </summary>
    [ExportEx]
    public class SelectConfirmDialogViewModel : ModalDialogViewModelBase
    {
        /// <summary>
        /// Used for image resolving
        /// </summary>
        private readonly IImagePathProvider _imagePathProvider;

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public override MessageBoxDialog Dialog => MessageBoxDialog.SelectConfirm;

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public override object Image => _imagePathProvider.GetImagePath("imgStatusInfo");

        /// <summary>
        /// Constructing
        /// </summary>
        /// <param name="imagePathProvider">Used for image resolving</param>
        public SelectConfirmDialogViewModel(IImagePathProvider imagePathProvider)
        {
            _imagePathProvider = imagePathProvider;

            // Yes is added before No. Each button takes its command from the command properties
            // below, so pressing it ends in RaiseDialogClosed with the matching result.
            Buttons.AddRange(new[]
                {
                    new MessageBoxButtonInfo
                    {
                        // AutomationId gives UI automation a fixed handle to the button, while
                        // CaptionLocId is a translation key for its caption.
                        AutomationId = "AID_Yes",
                        Command = PrimaryButtonCommand,
                        CaptionLocId = "Yes",
                        Style = ButtonStyle.Primary
                    },
                    new MessageBoxButtonInfo
                    {
                        AutomationId = "AID_No",
                        Command = SecondaryButtonCommand,
                        CaptionLocId = "No",
                        Style = ButtonStyle.Secondary
                    }
                });

            ContentTextAlignment = TextAlignment.Center;
        }

        /// <summary>
        /// Both commands are built by the base GetCommand helper and differ only in the result they
        /// pass when the dialog closes.
        /// </summary>
        public ICommand PrimaryButtonCommand => GetCommand(() => RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.Primary)));
        public ICommand SecondaryButtonCommand => GetCommand(() => RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.Secondary)));
    }
}
