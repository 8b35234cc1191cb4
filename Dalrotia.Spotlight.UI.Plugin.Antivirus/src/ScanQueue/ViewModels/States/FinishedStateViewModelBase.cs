/*
 * Shared base for the finished-state items: it provides a command that opens the results for this
 * session id and a threats-found label. Subclasses give the count through GetThreatsCount. The
 * label is raised again whenever the language changes, so it shows the new translation.
 */
using System;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scanner;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.ViewModels.States
{
    internal abstract class FinishedStateViewModelBase : ScanStateViewModelBase
    {
        private readonly IScannerProxyViewModel _scannerProxyViewModel;
        private readonly ITranslator _translator;
        private readonly IScanSessionState _scanSessionState;

        protected FinishedStateViewModelBase(IScanSessionState sessionState, ITranslator translator, IScannerProxyViewModel scannerProxyViewModel) : base(sessionState, translator)
        {
            _scanSessionState = sessionState;
            _scannerProxyViewModel = scannerProxyViewModel;
            _translator = translator;
            SeeResultsCommand = new DelegateCommand(SeeResults);
            AddAnchor(translator.LanguageChangeFeed.Subscribe(_ => RaisePropertyChanged(nameof(ThreatsFoundText))));
        }
        
        public ICommand SeeResultsCommand { get; }
        /// <summary>
        /// The translated label, a space, then the count: a count of 3 gives "&lt;label&gt; 3".
        /// </summary>
        public string ThreatsFoundText => $"{_translator.Translate("ScanQueueItemThreatsFound")} {GetThreatsCount()}";
        protected abstract int GetThreatsCount();

        private void SeeResults()
        {
            _scannerProxyViewModel.ShowScanResults(_scanSessionState.Id);
        }
    }
}
