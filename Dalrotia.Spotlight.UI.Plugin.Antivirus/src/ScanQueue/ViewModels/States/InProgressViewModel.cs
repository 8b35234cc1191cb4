/*
 * Shows a running scan in the queue. It follows the scan's ProgressFeed and turns each fraction
 * into a whole percentage for StatusText. It offers a command that opens the progress view for
 * this session, and a cancel command that stops the scan only after the user confirms in a dialog.
 */
using System;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.ViewModels.ModalDialogs;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scanner;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.ViewModels.States
{
    internal sealed class InProgressViewModel : ScanStateViewModelBase
    {
        /// <summary>
        /// Turns the progress fraction into a percentage.
        /// </summary>
        private const int PercentageMultiplier = 100;

        private readonly IScannerProxyViewModel _scannerProxyViewModel;
        private readonly ITranslator _translator;
        private readonly IRunningScan _runningScan;
        private readonly Lazy<IMessageBox> _messageBox;
        private readonly Lazy<ICancelRunningScanConfirmationViewModel> _cancelRunningScanConfirmation;
        private int _progress;

        public InProgressViewModel(IScannerProxyViewModel scannerProxyViewModel, ITranslator translator, IRunningScan runningScan, Lazy<IMessageBox> messageBox, Lazy<ICancelRunningScanConfirmationViewModel> cancelRunningScanConfirmation) : base(runningScan, translator)
        {
            _scannerProxyViewModel = scannerProxyViewModel;
            _translator = translator;
            _runningScan = runningScan;
            _messageBox = messageBox;
            _cancelRunningScanConfirmation = cancelRunningScanConfirmation;
            ShowCommand = new DelegateCommand(ShowScan);
            CancelCommand = new DelegateCommand(CancelScan);

            AddAnchor(_translator.LanguageChangeFeed.Subscribe(_ => RaisePropertyChanged(nameof(StatusText))));
            AddAnchor(runningScan.ProgressFeed.Subscribe(OnProgressChanged));
        }

        public ICommand ShowCommand { get; }
        public ICommand CancelCommand { get; }
        public int Progress
        {
            get => _progress;
            private set
            {
                SetProperty(ref _progress, value);
                // StatusText is computed from Progress, so it must be raised too or the bound text
                // would not change.
                RaisePropertyChanged(nameof(StatusText));
            }
        }

        public string StatusText => _translator.TranslateFormat("ActiveScansInProgressStatus", Progress);

        private void OnProgressChanged(ScanProgressDto args)
        {
            // The cast truncates: a progress of 0.457 gives 45.7, which becomes 45.
            Progress = (int)(args.Progress * PercentageMultiplier);
        }
        
        private void ShowScan()
        {
            _scannerProxyViewModel.ShowScanProgress(_runningScan.Id);
        }

        private void CancelScan()
        {
            // If the message box resolves to null, nothing is shown and the scan keeps running;
            // the arguments, including the confirmation view model, are then not evaluated either.
            _messageBox.Value?.Show(_cancelRunningScanConfirmation.Value,
                _translator.Translate("ActiveScansCancelScanConfirmationTitle"),
                _translator.Translate("ActiveScansCancelRunningScanConfirmationSubtitle"),
                args =>
                {
                    // Any result other than Ok leaves the scan running.
                    if (args.Result != ModalDialogResult.Ok)
                    {
                        return;
                    }

                    _runningScan.Stop();
                });
        }
    }
}
