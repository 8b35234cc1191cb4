using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common.EventArgs;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs.Presets
{
    /// <summary>
    /// A preset of the message box, found by its Dialog: each button closes the dialog with its
    /// result; the message box sets the message and content it is shown with.
    /// </summary>
    public abstract class PresetDialogViewModel : ModalDialogViewModelBase
    {
        private readonly IImagePathProvider _imagePathProvider;
        private readonly string _imageKey;

        protected PresetDialogViewModel(IImagePathProvider imagePathProvider, string imageKey)
        {
            _imagePathProvider = imagePathProvider;
            _imageKey = imageKey;
        }

        public override object Image => _imagePathProvider.GetImagePath(_imageKey);

        protected void AddButton(string captionLocId, ButtonStyle style, ModalDialogResult result)
        {
            Buttons.Add(new MessageBoxButtonInfo
            {
                AutomationId = "AID_" + captionLocId,
                CaptionLocId = captionLocId,
                Style = style,
                Command = GetCommand(captionLocId, () => OnButton(result))
            });
        }

        protected virtual void OnButton(ModalDialogResult result)
        {
            RaiseDialogClosed(new ModalDialogResultEventArgs(result));
        }
    }
}
