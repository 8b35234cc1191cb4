using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;

using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs.ProductUpdate
{
    /// <summary>
    /// Shown while the update check runs; the next state replaces it, so it has no buttons.
    /// </summary>
    [ExportEx(typeof(IProductUpdateLookingDialogViewModel))]
    [TransientReuse]
    internal sealed class ProductUpdateLookingDialogViewModel : ModalDialogViewModelBase, IProductUpdateLookingDialogViewModel
    {
        private readonly IImagePathProvider _imagePathProvider;

        public override MessageBoxDialog Dialog => MessageBoxDialog.PartnerCode;

        public override object Image => _imagePathProvider.GetImagePath("imgStatusInfo");

        public ProductUpdateLookingDialogViewModel(IImagePathProvider imagePathProvider)
        {
            _imagePathProvider = imagePathProvider;
            MessageLocId = "AboutCheckForUpdatesLookingTitle";

            ContentTextAlignment = TextAlignment.Center;
        }
    }
}
