using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs.ProductUpdate
{
    /// <summary>
    /// The update did not change the installed version: Retry starts it again.
    /// </summary>
    [ExportEx(typeof(IProductUpdateFailedDialogViewModel))]
    [TransientReuse]
    internal sealed class ProductUpdateFailedDialogViewModel : ProductUpdateDialogViewModelBase, IProductUpdateFailedDialogViewModel
    {
        public ProductUpdateFailedDialogViewModel(IImagePathProvider imagePathProvider)
            : base(imagePathProvider, "imgStatusAlert", "AboutCheckForUpdatesUpdateFailedTitle",
                "AboutCheckForUpdates_UpdateFailed_RetryBtn", "AboutCheckForUpdatesUpdateFailedRetryBtn", ModalDialogResult.Retry)
        {
        }
    }
}
