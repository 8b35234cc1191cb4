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
    /// An update is available: Yes installs it, closing the dialog declines it.
    /// </summary>
    [ExportEx(typeof(IProductUpdateFoundDialogViewModel))]
    [TransientReuse]
    internal sealed class ProductUpdateFoundDialogViewModel : ModalDialogViewModelBase, IProductUpdateFoundDialogViewModel
    {
        private readonly IImagePathProvider _imagePathProvider;

        public override MessageBoxDialog Dialog => MessageBoxDialog.PartnerCode;

        public override object Image => _imagePathProvider.GetImagePath("imgStatusInfo");

        public ProductUpdateFoundDialogViewModel(IImagePathProvider imagePathProvider)
        {
            _imagePathProvider = imagePathProvider;
            MessageLocId = "AboutCheckForUpdatesUpdateFoundTitle";
            ContentLocId = "AboutCheckForUpdatesUpdateFoundSubtitle";
            Buttons.AddRange(new[]
            {
                new MessageBoxButtonInfo
                {
                    AutomationId = "AboutCheckForUpdates_UpdateFound_UpdateBtn",
                    Command = PrimaryButtonCommand,
                    CaptionLocId = "AboutCheckForUpdatesUpdateFoundUpdateBtn",
                    Style = ButtonStyle.PrimaryButton
                }
            });

            ContentTextAlignment = TextAlignment.Center;
        }

        public ICommand PrimaryButtonCommand => GetCommand(nameof(PrimaryButtonCommand),
            () => RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.Yes)));
    }
}
