/*
 * Overlay dialog view model that must be initialized with a message id and timeout strategy; the
 * command shows it only when InitializeAsync returns true.
 */
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.Ncp;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.ViewModels
{
    internal interface INcpOverlayViewModel : IDialogViewModel, IModalDialog
    {
        Task<bool> InitializeAsync(MessageId messageId, ITimeoutStrategy timeoutStrategy);
    }
}
