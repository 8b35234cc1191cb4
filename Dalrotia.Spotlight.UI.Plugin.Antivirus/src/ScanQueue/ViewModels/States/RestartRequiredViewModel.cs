/*
 * Finished-state view model for a scan that needs a restart. It counts threats from the result's
 * detections and adds a RestartCommand, which opens this session's scan results through the same
 * call SeeResultsCommand makes.
 */
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scanner;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.ViewModels.States
{
    internal sealed class RestartRequiredViewModel : FinishedStateViewModelBase
    {
        private readonly IFinishedScan _finishedScan;

        public RestartRequiredViewModel(IScannerProxyViewModel scannerProxyViewModel, ITranslator translator,
            IFinishedScan finishedScan) : base(finishedScan, translator, scannerProxyViewModel)
        {
            _finishedScan = finishedScan;
            RestartCommand = new DelegateCommand(() => scannerProxyViewModel.ShowScanResults(finishedScan.Id));
        }

        public ICommand RestartCommand { get; }

        /// <summary>
        /// A null Detections list counts as 0.
        /// </summary>
        protected override int GetThreatsCount() => _finishedScan.Result.Detections?.Count ?? 0;
    }
}
