/*
 * Base for the queued scan items. Its cancel command shows a confirmation dialog and cancels the
 * queued scan only when the user answers Ok. Subclasses reach the scan through the protected
 * field.
 */
using System;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.ViewModels.ModalDialogs;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.ViewModels.States
{
    internal class QueuedViewModel : ScanStateViewModelBase
    {
        /// <summary>
        /// Protected so that subclasses can send their own actions, such as RunNext, to the same
        /// scan.
        /// </summary>
        protected readonly IQueuedScan _queuedScan;
        private readonly ITranslator _translator;
        private readonly Lazy<IMessageBox> _messageBox;
        private readonly Lazy<ICancelQueuedScanConfirmationViewModel> _cancelQueuedScanConfirmation;

        public QueuedViewModel(IQueuedScan queuedScan, ITranslator translator, Lazy<IMessageBox> messageBox,
            Lazy<ICancelQueuedScanConfirmationViewModel> cancelQueuedScanConfirmation) : base(queuedScan, translator)
        {
            _queuedScan = queuedScan;
            _translator = translator;
            _messageBox = messageBox;
            _cancelQueuedScanConfirmation = cancelQueuedScanConfirmation;
            CancelCommand = new DelegateCommand(CancelScan);
        }

        public ICommand CancelCommand { get; }
        
        private void CancelScan()
        {
            // If the message box resolves to null, no dialog appears and the scan is not canceled;
            // the lazy confirmation view model is then not created either.
            _messageBox.Value?.Show(_cancelQueuedScanConfirmation.Value,
                _translator.Translate("ActiveScansCancelScanConfirmationTitle"),
                _translator.Translate("ActiveScansCancelQueuedScanConfirmationSubtitle"),
                args =>
                {
                    // Closing or declining the dialog leaves the scan in the queue.
                    if (args.Result != ModalDialogResult.Ok)
                    {
                        return;
                    }

                    _queuedScan.Cancel();
                });
        }
    }
}
