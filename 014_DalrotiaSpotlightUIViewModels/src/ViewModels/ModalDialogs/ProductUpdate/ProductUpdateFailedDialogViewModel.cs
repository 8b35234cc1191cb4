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
    /// The update did not change the installed version: Retry starts it again.
    /// </summary>
    [ExportEx(typeof(IProductUpdateFailedDialogViewModel))]
    [TransientReuse]
    internal sealed class ProductUpdateFailedDialogViewModel : ModalDialogViewModelBase, IProductUpdateFailedDialogViewModel
    {
        private readonly IImagePathProvider _imagePathProvider;

        public override MessageBoxDialog Dialog => MessageBoxDialog.PartnerCode;

        public override object Image => _imagePathProvider.GetImagePath("imgStatusAlert");

        public ProductUpdateFailedDialogViewModel(IImagePathProvider imagePathProvider)
        {
            _imagePathProvider = imagePathProvider;
            MessageLocId = "AboutCheckForUpdatesUpdateFailedTitle";
            Buttons.AddRange(new[]
            {
                new MessageBoxButtonInfo
                {
                    AutomationId = "AboutCheckForUpdates_UpdateFailed_RetryBtn",
                    Command = PrimaryButtonCommand,
                    CaptionLocId = "AboutCheckForUpdatesUpdateFailedRetryBtn",
                    Style = ButtonStyle.PrimaryButton
                }
            });

            ContentTextAlignment = TextAlignment.Center;
        }

        public ICommand PrimaryButtonCommand => GetCommand(nameof(PrimaryButtonCommand),
            () => RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.Retry)));
    }
}
