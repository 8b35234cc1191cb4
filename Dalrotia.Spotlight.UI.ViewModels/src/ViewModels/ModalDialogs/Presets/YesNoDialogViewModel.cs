using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs.Presets
{
    /// <summary>
    /// The YesNo preset: the caller's question, answered Yes or No.
    /// </summary>
    [ExportEx(typeof(ModalDialogViewModelBase))]
    public class YesNoDialogViewModel : PresetDialogViewModel
    {
        public YesNoDialogViewModel(IImagePathProvider imagePathProvider) : base(imagePathProvider, "imgStatusInfo")
        {
            AddButton("Yes", ButtonStyle.Primary, ModalDialogResult.Yes);
            AddButton("No", ButtonStyle.Secondary, ModalDialogResult.No);
        }

        public override MessageBoxDialog Dialog => MessageBoxDialog.YesNo;
    }
}
