/*
 * Queued-state view model that adds nothing to QueuedViewModel and passes all its dependencies
 * straight through; only its type sets it apart.
 */
using System;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.ViewModels.ModalDialogs;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.ViewModels.States
{
    internal class QueuedUpdateRunningViewModel : QueuedViewModel
    {
        public QueuedUpdateRunningViewModel(IQueuedScan queuedScan, ITranslator translator, Lazy<IMessageBox> messageBox,
            Lazy<ICancelQueuedScanConfirmationViewModel> cancelQueuedScanConfirmation) : base(queuedScan,
            translator, messageBox, cancelQueuedScanConfirmation)
        {
        }
    }
}
