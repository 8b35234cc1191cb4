using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs.Presets
{
    /// <summary>
    /// The ConfirmationCancel preset: the caller's action confirmed with Ok or dropped with Cancel.
    /// </summary>
    [ExportEx(typeof(ModalDialogViewModelBase))]
    public class ConfirmationCancelDialogViewModel : PresetDialogViewModel
    {
        public ConfirmationCancelDialogViewModel(IImagePathProvider imagePathProvider) : base(imagePathProvider, "imgStatusInfo")
        {
            AddButton("Cancel", ButtonStyle.CaptionOnly, ModalDialogResult.Cancel);
            AddButton("Ok", ButtonStyle.Primary, ModalDialogResult.Ok);
        }

        public override MessageBoxDialog Dialog => MessageBoxDialog.ConfirmationCancel;
    }
}
