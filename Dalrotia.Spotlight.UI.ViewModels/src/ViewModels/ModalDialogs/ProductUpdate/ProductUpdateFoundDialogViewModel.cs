using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs.ProductUpdate
{
    /// <summary>
    /// An update is available: Yes installs it, closing the dialog declines it.
    /// </summary>
    [ExportEx(typeof(IProductUpdateFoundDialogViewModel))]
    [TransientReuse]
    internal sealed class ProductUpdateFoundDialogViewModel : ProductUpdateDialogViewModelBase, IProductUpdateFoundDialogViewModel
    {
        public ProductUpdateFoundDialogViewModel(IImagePathProvider imagePathProvider)
            : base(imagePathProvider, "imgStatusInfo", "AboutCheckForUpdatesUpdateFoundTitle",
                "AboutCheckForUpdates_UpdateFound_UpdateBtn", "AboutCheckForUpdatesUpdateFoundUpdateBtn", ModalDialogResult.Yes)
        {
            ContentLocId = "AboutCheckForUpdatesUpdateFoundSubtitle";
        }
    }
}
