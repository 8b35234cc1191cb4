/*
 * Builds the modal dialog shown when a check for updates cannot reach the internet. It shows a
 * no-connection image, a centered title and subtitle taken from localization keys, and a single OK
 * button. The constructor fills in the base class's text, brush and button settings. The button's
 * command closes the dialog through the base class with a Yes result.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;

using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs.ProductUpdate
{
    /// <summary>
    /// Exported under its interface with transient reuse, so each resolve creates a fresh instance
    /// with its own button list.
    /// </summary>
    [ExportEx(typeof(IProductUpdateNoInternetDialogViewModel))]
    [TransientReuse]
    internal sealed class ProductUpdateNoInternetDialogViewModel : ModalDialogViewModelBase, IProductUpdateNoInternetDialogViewModel
    {
        private readonly IImagePathProvider _imagePathProvider;

        public override MessageBoxDialog Dialog => MessageBoxDialog.PartnerCode;

        public override object Image => _imagePathProvider.GetImagePath("imgNoConnection");

        public ProductUpdateNoInternetDialogViewModel(IImagePathProvider imagePathProvider, IAppResources resources)
        {
            _imagePathProvider = imagePathProvider;
            // Tints the dialog image with the shared TitleIconBrush resource looked up from the
            // application resources.
            ImageBrushOverride = resources.TryFindOrDefault<SolidColorBrush>("TitleIconBrush");
            MessageLocId = "AboutCheckForUpdatesNoInternetTitle";
            ContentLocId = "AboutCheckForUpdatesNoInternetSubtitle";
            Buttons.AddRange(new[]
            {
                new MessageBoxButtonInfo
                {
                    AutomationId = "AboutCheckForUpdates_NoInternet_OkBtn",
                    Command = PrimaryButtonCommand,
                    CaptionLocId = "Ok",
                    Style = ButtonStyle.PrimaryButton
                }
            });

            ContentTextAlignment = TextAlignment.Center;
        }

        /// <summary>
        /// The constructor reads this property while building the OK button, so the button is bound
        /// to whatever GetCommand returns under this name; running it reports Yes to the dialog's
        /// owner.
        /// </summary>
        public ICommand PrimaryButtonCommand => GetCommand(nameof(PrimaryButtonCommand),
            () => RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.Yes)));
    }
}
