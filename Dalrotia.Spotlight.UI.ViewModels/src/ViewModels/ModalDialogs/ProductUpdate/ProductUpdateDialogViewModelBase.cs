using System.Windows;
using System.Windows.Input;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs.ProductUpdate
{
    /// <summary>
    /// A step of the product update dialog with one button, which closes the dialog with the
    /// step's result.
    /// </summary>
    internal abstract class ProductUpdateDialogViewModelBase : ModalDialogViewModelBase
    {
        private readonly IImagePathProvider _imagePathProvider;
        private readonly string _imageKey;
        private readonly ModalDialogResult _primaryResult;

        protected ProductUpdateDialogViewModelBase(IImagePathProvider imagePathProvider, string imageKey,
            string messageLocId, string automationId, string captionLocId, ModalDialogResult primaryResult)
        {
            _imagePathProvider = imagePathProvider;
            _imageKey = imageKey;
            _primaryResult = primaryResult;
            MessageLocId = messageLocId;
            Buttons.Add(new MessageBoxButtonInfo
            {
                AutomationId = automationId,
                Command = PrimaryButtonCommand,
                CaptionLocId = captionLocId,
                Style = ButtonStyle.PrimaryButton
            });

            ContentTextAlignment = TextAlignment.Center;
        }

        public override MessageBoxDialog Dialog => MessageBoxDialog.PartnerCode;

        public override object Image => _imagePathProvider.GetImagePath(_imageKey);

        public ICommand PrimaryButtonCommand => GetCommand(nameof(PrimaryButtonCommand),
            () => RaiseDialogClosed(new ModalDialogResultEventArgs(_primaryResult)));
    }
}
