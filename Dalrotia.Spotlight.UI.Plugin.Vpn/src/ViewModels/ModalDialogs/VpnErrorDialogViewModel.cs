/*
 * Backs an error message box with a single primary OK button. The button's command closes the
 * dialog with an Ok result. The dialog reports the Error kind and shows the alert status image,
 * whose path is resolved by the image path provider each time Image is read.
 */
using System.Windows.Input;
using Dalrotia.Spotlight.Core.Ui.Resources;
using DryIocAttributes;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels.ModalDialogs
{
    [ExportEx]
    public class VpnErrorDialogViewModel : ModalDialogViewModelBase
    {
        private readonly IImagePathProvider _imagePathProvider;

        public VpnErrorDialogViewModel(IImagePathProvider imagePathProvider)
        {
            _imagePathProvider = imagePathProvider;
            Buttons.AddRange(new[]
            {
                new MessageBoxButtonInfo
                {
                    AutomationId = "AID_OK",
                    Command = OkButtonCommand,
                    CaptionLocId = "Ok",
                    Style = ButtonStyle.Primary
                }
            });
        }

        /// <summary>
        /// The command is fetched through GetCommand under its own property name, and the button
        /// list is built in the constructor from this property.
        /// </summary>
        public ICommand OkButtonCommand
            => GetCommand(nameof(OkButtonCommand),
                () => RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.Ok)));


        public override MessageBoxDialog Dialog => MessageBoxDialog.Error;

        public override object Image => _imagePathProvider.GetImagePath("imgStatusAlert");
    }
}
