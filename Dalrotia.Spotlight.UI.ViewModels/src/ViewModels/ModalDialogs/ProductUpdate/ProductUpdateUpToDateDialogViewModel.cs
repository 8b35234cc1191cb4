/*
 * Builds the modal dialog shown when a check for updates finds nothing newer. It shows a
 * status-okay image, one centered title from a localization key and a single OK button. Unlike the
 * no-internet dialog, it sets no subtitle and no image brush override. The button's command closes
 * the dialog through the base class with a Yes result.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;

using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs.ProductUpdate
{
    /// <summary>
    /// Transient reuse gives each resolve of the interface its own instance and button list.
    /// </summary>
    [ExportEx(typeof(IProductUpdateUpToDateDialogViewModel))]
    [TransientReuse]
    internal sealed class ProductUpdateUpToDateDialogViewModel : ModalDialogViewModelBase, IProductUpdateUpToDateDialogViewModel
    {
        private readonly IImagePathProvider _imagePathProvider;

        public override MessageBoxDialog Dialog => MessageBoxDialog.PartnerCode;

        public override object Image => _imagePathProvider.GetImagePath("imgStatusOkay");

        public ProductUpdateUpToDateDialogViewModel(IImagePathProvider imagePathProvider)
        {
            _imagePathProvider = imagePathProvider;
            MessageLocId = "AboutCheckForUpdatesUpToDateTitle";
            Buttons.AddRange(new[]
            {
                new MessageBoxButtonInfo
                {
                    AutomationId = "AboutCheckForUpdates_UpToDate_OkBtn",
                    Command = PrimaryButtonCommand,
                    CaptionLocId = "Ok",
                    Style = ButtonStyle.PrimaryButton
                }
            });

            ContentTextAlignment = TextAlignment.Center;
        }

        /// <summary>
        /// The constructor reads this command when it builds the OK button; clicking OK raises the
        /// base class's dialog-closed event with Yes.
        /// </summary>
        public System.Windows.Input.ICommand PrimaryButtonCommand => GetCommand(nameof(PrimaryButtonCommand),
            () => RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.Yes)));
    }
}
