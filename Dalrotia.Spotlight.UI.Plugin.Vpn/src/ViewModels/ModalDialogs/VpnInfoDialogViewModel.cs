/*
 * Backs an informational message box with one OK button that closes the dialog with an Ok result.
 * It shows the info status image while still reporting the Error dialog kind.
 */
using Dalrotia.Spotlight.Core.Ui.Resources;
using DryIocAttributes;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels.ModalDialogs
{
    [ExportEx]
    public class VpnInfoDialogViewModel : ModalDialogViewModelBase
    {
        private readonly IImagePathProvider _imagePathProvider;

        public VpnInfoDialogViewModel(IImagePathProvider imagePathProvider)
        {
            _imagePathProvider = imagePathProvider;
            Buttons.AddRange(new[]
            {
                new MessageBoxButtonInfo
                {
                    // The command here is a Prism DelegateCommand created inline, not one obtained
                    // through GetCommand as in the error dialogs.
                    AutomationId = "AID_OK",
                    Command = new DelegateCommand(() => RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.Ok))),
                    CaptionLocId = "Ok",
                    Style = ButtonStyle.Primary
                }
            });
        }
        
        public override MessageBoxDialog Dialog => MessageBoxDialog.Error;

        public override object Image => _imagePathProvider.GetImagePath("imgStatusInfo");
    }
}
