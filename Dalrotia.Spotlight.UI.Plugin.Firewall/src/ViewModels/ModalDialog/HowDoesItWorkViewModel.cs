using System.Windows.Input;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.ModalDialog
{
    /// <summary>
    /// The explanation the firewall status page opens; it only closes.
    /// </summary>
    [ExportEx]
    [TransientReuse]
    internal sealed class HowDoesItWorkViewModel : ModalDialogViewModelBase
    {
        private readonly IImagePathProvider _imagePathProvider;

        public HowDoesItWorkViewModel(IImagePathProvider imagePathProvider)
        {
            _imagePathProvider = imagePathProvider;
            Buttons.Add(new MessageBoxButtonInfo
            {
                AutomationId = "AID_Close",
                Command = CloseCommand,
                CaptionLocId = "Close",
                Style = ButtonStyle.Primary
            });
        }

        public override MessageBoxDialog Dialog => MessageBoxDialog.Custom;

        public override object Image => _imagePathProvider.GetImagePath("imgStatusInfo");

        public ICommand CloseCommand => GetCommand(nameof(CloseCommand),
            () => RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.Ok)));
    }
}
