/*
 * Informational dialog about closing running applications before fixing, shown in the small
 * secondary layout with an info image. It offers a single Skip button, whose command closes the
 * dialog with an Ignore result; no other result can come from its own buttons.
 */
using System.Windows.Input;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.ModalDialogs
{
    [ExportEx(typeof(ICloseBrowsersDialogViewModel))]
    public class CloseBrowsersDialogViewModel : ModalDialogViewModelBase, ICloseBrowsersDialogViewModel
    {

        private readonly IImagePathProvider _imagePathProvider;

        public override MessageBoxDialog Dialog => MessageBoxDialog.SecondarySmall;

        public CloseBrowsersDialogViewModel(IImagePathProvider imagePathProvider)
        {
            _imagePathProvider = imagePathProvider;
            MessageLocId = "CloseRunningApplicationForFixing";

            Buttons.AddRange(new[]
            {
                new MessageBoxButtonInfo
                {
                    // Skip is styled as a secondary button even though it is the only one; its
                    // command comes from IgnoreButtonCommand.
                    AutomationId = "AID_Skip", Command = IgnoreButtonCommand, CaptionLocId = "Skip",
                    Style = ButtonStyle.SecondaryButton
                }
            });
        }

        public ICommand IgnoreButtonCommand =>
            GetCommand("IgnoreButtonCommand",
                () => RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.Ignore)));

        public override object Image => _imagePathProvider.GetImagePath("imgStatusInfo");
    }
}
