using System;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.UI.Common.EventArgs;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs
{
    /// <summary>
    /// A dialog view model that tells the message box when the user closed it, and with which
    /// result.
    /// </summary>
    public interface IModalDialog : IViewModel
    {
        event EventHandler<ModalDialogResultEventArgs> DialogClosed;
    }
}
