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
    /// The update finished and the new version runs.
    /// </summary>
    [ExportEx(typeof(IProductUpdateDoneDialogViewModel))]
    [TransientReuse]
    internal sealed class ProductUpdateDoneDialogViewModel : ModalDialogViewModelBase, IProductUpdateDoneDialogViewModel
    {
        private readonly IImagePathProvider _imagePathProvider;

        public override MessageBoxDialog Dialog => MessageBoxDialog.PartnerCode;

        public override object Image => _imagePathProvider.GetImagePath("imgStatusOkay");

        public ProductUpdateDoneDialogViewModel(IImagePathProvider imagePathProvider)
        {
            _imagePathProvider = imagePathProvider;
            MessageLocId = "AboutCheckForUpdatesUpdateDoneTitle";
            Buttons.AddRange(new[]
            {
                new MessageBoxButtonInfo
                {
                    AutomationId = "AboutCheckForUpdates_UpdateDone_OkBtn",
                    Command = PrimaryButtonCommand,
                    CaptionLocId = "Ok",
                    Style = ButtonStyle.PrimaryButton
                }
            });

            ContentTextAlignment = TextAlignment.Center;
        }

        public ICommand PrimaryButtonCommand => GetCommand(nameof(PrimaryButtonCommand),
            () => RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.Yes)));
    }
}
