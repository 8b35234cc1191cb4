using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs
{
    /// <summary>
    /// The look of a dialog button; PrimaryButton and SecondaryButton are the same looks as
    /// Primary and Secondary.
    /// </summary>
    public enum ButtonStyle
    {
        Default,
        Primary,
        PrimaryButton = Primary,
        Secondary,
        SecondaryButton = Secondary,
        Attention,
        Cancel,
        CaptionOnly
    }

    /// <summary>
    /// One button of a modal dialog: its caption text key, look, command and UI automation id.
    /// </summary>
    public class MessageBoxButtonInfo
    {
        public string AutomationId { get; set; }

        public string CaptionLocId { get; set; }

        public ButtonStyle Style { get; set; }

        public ICommand Command { get; set; }
    }
}
