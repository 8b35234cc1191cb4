/*
 * Builds a modal message box with an info image, a localized message and two vertically stacked
 * buttons; the first button closes the dialog with result Custom1 and the second with Custom2, so
 * the caller that opened it decides what each choice does.
 */
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs;
using DryIocAttributes;
using Prism.Commands;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.ViewModels.ModalDialogs
{
    /// <summary>
    /// Export class inheriting ViewModel class as each modal dialog has a common view
    /// </summary>
    [ExportEx]
    public class DriverUpdaterGoPrimeDialogViewModel : ModalDialogViewModelBase
    {
        private readonly IImagePathProvider _imagePathProvider;


        public DriverUpdaterGoPrimeDialogViewModel(IImagePathProvider imagePathProvider)
        {
            _imagePathProvider = imagePathProvider;
            MessageLocId = "DriverUpdaterTwoDriversAtTheSameTime";
            ShowButtonsVertically = true;

            // The initializer reads PrimaryButtonCommand and SecondaryButtonCommand, so both
            // commands are fetched through GetCommand while the constructor runs; the first button
            // gets the Default style and the second the Cancel style.
            Buttons.AddRange(new[]
                {
                    new MessageBoxButtonInfo
                        {
                            AutomationId = "btnDuGoPrimeActivate",
                            Command = PrimaryButtonCommand,
                            CaptionLocId = "DriverUpdaterGoPrime",
                            Style = ButtonStyle.Default
                        },
                    new MessageBoxButtonInfo
                        {
                            AutomationId = "btnDuGoPrimeLater",
                            Command = SecondaryButtonCommand,
                            CaptionLocId = "DriverUpdaterLater",
                            Style = ButtonStyle.Cancel
                        }
                });
        }

        public override MessageBoxDialog Dialog => MessageBoxDialog.DriverUpdaterGoPrime;

        /// <summary>
        /// Expression-bodied, so the provider is asked for the image path on every read of Image
        /// rather than once at construction.
        /// </summary>
        public override object Image => _imagePathProvider.GetImagePath("imgStatusInfo");

        public ICommand PrimaryButtonCommand => GetCommand(nameof(PrimaryButtonCommand), PrimaryButtonAction);

        public ICommand SecondaryButtonCommand => GetCommand(nameof(SecondaryButtonCommand), SecondaryButtonAction);

        private void PrimaryButtonAction()
        {
            // The event args carry no payload (null); a listener can tell the two buttons apart
            // only by the Custom1 or Custom2 result value.
            RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.Custom1, null));
        }

        private void SecondaryButtonAction()
        {
            RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.Custom2, null));
        }
    }
}
