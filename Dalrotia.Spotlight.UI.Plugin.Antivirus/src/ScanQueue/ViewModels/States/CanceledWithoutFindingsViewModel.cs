/*
 * Item for a canceled scan whose Result.Infected was 0 when the list was built. It still reports a
 * count from the detection list.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scanner;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.ViewModels.States
{
    internal sealed class CanceledWithoutFindingsViewModel : CanceledStateViewModelBase
    {
        private readonly ICanceledScan _canceledScan;

        public CanceledWithoutFindingsViewModel(IScannerProxyViewModel scannerProxyViewModel, ITranslator translator, ICanceledScan canceledScan) : base(canceledScan, translator, scannerProxyViewModel)
        {
            _canceledScan = canceledScan;
        }

        /// <summary>
        /// Same count as the with-findings variant: the size of the detection list, or 0 when the
        /// list is null.
        /// </summary>
        protected override int GetThreatsCount()
        {
            return _canceledScan.Result.Detections?.Count ?? 0;
        }
    }
}
