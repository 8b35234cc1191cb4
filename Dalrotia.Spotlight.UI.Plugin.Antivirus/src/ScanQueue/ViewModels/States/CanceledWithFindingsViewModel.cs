/*
 * Item for a canceled scan whose Result.Infected was not 0 when the list was built. The threat
 * count comes from the detection list.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scanner;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.ViewModels.States
{
    internal sealed class CanceledWithFindingsViewModel : CanceledStateViewModelBase
    {
        private readonly ICanceledScan _canceledScan;

        public CanceledWithFindingsViewModel(IScannerProxyViewModel scannerProxyViewModel, ITranslator translator, ICanceledScan canceledScan) : base(canceledScan, translator, scannerProxyViewModel)
        {
            _canceledScan = canceledScan;
        }
        protected override int GetThreatsCount()
        {
            // Counts the detection list rather than reading Result.Infected. A null list gives 0.
            return _canceledScan.Result.Detections?.Count ?? 0;
        }
    }
}
