/*
 * Confirmation dialog asking whether to cancel a smart scan. It uses the small secondary
 * message-box layout, an info image and a Yes/No button pair. Yes closes the dialog with a Primary
 * result and No with a Secondary result. Each then sends a button-click telemetry event naming the
 * answer chosen.
 */
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.ModalDialogs
{
    [ExportEx]
    public class CancelSmartScanDialogViewModel : ModalDialogViewModelBase
    {
        private readonly IImagePathProvider _imagePathProvider;

        public override MessageBoxDialog Dialog => MessageBoxDialog.SecondarySmall;

        public CancelSmartScanDialogViewModel(IImagePathProvider imagePathProvider)
        {
            _imagePathProvider = imagePathProvider;
            MessageLocId = "CancelFirstSmartScanConfirmation";

            // Buttons are added in this order, Yes first. Each button's command comes from the
            // command properties below, so the click handlers live there rather than in the button
            // info.
            Buttons.AddRange(new[]
            {
                new MessageBoxButtonInfo
                {
                    AutomationId = "AID_Yes",
                    Command = PrimaryButtonCommand,
                    CaptionLocId = "Yes",
                    Style = ButtonStyle.PrimaryButton
                },
                new MessageBoxButtonInfo
                {
                    AutomationId = "AID_No",
                    Command = SecondaryButtonCommand,
                    CaptionLocId = "No",
                    Style = ButtonStyle.SecondaryButton
                }
            });
        }

        public ICommand PrimaryButtonCommand =>
            GetCommand("PrimaryButtonCommand", () =>
            {
                // The closed event is raised before the telemetry call, so the result has already
                // been delivered even if sending telemetry throws.
                RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.Primary));
                TelemetryService.ButtonClick(new TelemetryButtonClickArgs() { ButtonName = "smart_scan_cancel_confirm_yes"});
            });
        public ICommand SecondaryButtonCommand =>
            GetCommand("SecondaryButtonCommand", () =>
            {
                RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.Secondary));
                TelemetryService.ButtonClick(new TelemetryButtonClickArgs() { ButtonName = "smart_scan_cancel_confirm_no" });
            });

        public override object Image => _imagePathProvider.GetImagePath("imgStatusInfo");
    }
}
