using Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.ModalDialogs
{
    /// <summary>
    /// The dialog asking the user to close the browsers before fixing.
    /// </summary>
    public interface ICloseBrowsersDialogViewModel : IModalDialog
    {
    }
}
