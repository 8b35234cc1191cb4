using Dalrotia.Spotlight.Core.Ui.Foundation;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.ViewModels.ModalDialogs
{
    /// <summary>
    /// Dialog asking whether the running scan is to be stopped; shown through the message box.
    /// </summary>
    public interface ICancelRunningScanConfirmationViewModel : IViewModel
    {
    }
}
