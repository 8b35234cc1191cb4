using Dalrotia.Spotlight.Core.Ui.Foundation;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.ViewModels.ModalDialogs
{
    /// <summary>
    /// Dialog asking whether a queued scan is to be cancelled; shown through the message box.
    /// </summary>
    public interface ICancelQueuedScanConfirmationViewModel : IViewModel
    {
    }
}
