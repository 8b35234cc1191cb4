/*
 * Finished-state view model whose threat count is the number of detections in the finished scan's
 * result.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scanner;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.ViewModels.States
{
    internal class FinishedWithoutFindingsViewModel : FinishedStateViewModelBase
    {
        private readonly IFinishedScan _finishedScan;

        public FinishedWithoutFindingsViewModel(IScannerProxyViewModel scannerProxyViewModel, ITranslator translator,
            IFinishedScan finishedScan) : base(finishedScan, translator, scannerProxyViewModel)
        {
            _finishedScan = finishedScan;
        }

        /// <summary>
        /// A null Detections list counts as 0; Result itself is read without a null check.
        /// </summary>
        protected override int GetThreatsCount() => _finishedScan.Result.Detections?.Count ?? 0;
    }
}
