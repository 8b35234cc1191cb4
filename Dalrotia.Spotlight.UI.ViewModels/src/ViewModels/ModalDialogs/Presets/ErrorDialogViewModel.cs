using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs.Presets
{
    /// <summary>
    /// The Error preset (the message box's ShowError): the error text, closed with Ok.
    /// </summary>
    [ExportEx(typeof(ModalDialogViewModelBase))]
    public class ErrorDialogViewModel : PresetDialogViewModel
    {
        public ErrorDialogViewModel(IImagePathProvider imagePathProvider) : base(imagePathProvider, "imgStatusAlert")
        {
            MessageLocId = "ErrorMsg";
            AddButton("Ok", ButtonStyle.Primary, ModalDialogResult.Ok);
        }

        public override MessageBoxDialog Dialog => MessageBoxDialog.Error;
    }
}
