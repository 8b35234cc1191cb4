using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs.ProductUpdate
{
    /// <summary>
    /// The update finished and the new version runs.
    /// </summary>
    [ExportEx(typeof(IProductUpdateDoneDialogViewModel))]
    [TransientReuse]
    internal sealed class ProductUpdateDoneDialogViewModel : ProductUpdateDialogViewModelBase, IProductUpdateDoneDialogViewModel
    {
        public ProductUpdateDoneDialogViewModel(IImagePathProvider imagePathProvider)
            : base(imagePathProvider, "imgStatusOkay", "AboutCheckForUpdatesUpdateDoneTitle",
                "AboutCheckForUpdates_UpdateDone_OkBtn", "Ok", ModalDialogResult.Yes)
        {
        }
    }
}
