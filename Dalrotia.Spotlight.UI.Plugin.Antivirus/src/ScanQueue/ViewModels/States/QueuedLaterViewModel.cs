/*
 * Queued-state view model that adds a RunNext command on top of the cancel flow in
 * QueuedViewModel. The command forwards straight to the queued scan's RunNext.
 */
using System;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.ViewModels.ModalDialogs;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.ViewModels.States
{
    internal sealed class QueuedLaterViewModel : QueuedViewModel
    {
        public QueuedLaterViewModel(IQueuedScan queuedScan, ITranslator translator, Lazy<IMessageBox> messageBox,
            Lazy<ICancelQueuedScanConfirmationViewModel> cancelQueuedScanConfirmation) : base(
            queuedScan, translator, messageBox, cancelQueuedScanConfirmation)
        {
            RunNextCommand = new DelegateCommand(RunNext);
        }

        public ICommand RunNextCommand { get; }

        private void RunNext()
        {
            // Uses the protected field from QueuedViewModel; no confirmation is asked before this
            // call.
            _queuedScan.RunNext();
        }
    }
}
