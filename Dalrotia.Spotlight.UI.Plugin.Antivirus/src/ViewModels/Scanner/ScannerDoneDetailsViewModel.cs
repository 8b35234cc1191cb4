using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scanner
{
    /// <summary>
    /// The findings of one scan session, chosen by ScanSessionId, with what was done about each.
    /// </summary>
    [ExportEx]
    public class ScannerDoneDetailsViewModel : SecurityViewModelBase, IRestartAware
    {
        private readonly IScannerProxyViewModel _scannerProxyViewModel;
        private readonly IScanQueue _scanQueue;

        public ScannerDoneDetailsViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslator translator,
            IProduct product,
            IScannerProxyViewModel scannerProxyViewModel,
            IScanQueue scanQueue)
            : base(telemetryService, translator, product)
        {
            _scannerProxyViewModel = scannerProxyViewModel;
            _scanQueue = scanQueue;
        }

        public string ScanSessionId { get; set; }

        /// <summary>
        /// Read from the session when the page is shown.
        /// </summary>
        public IReadOnlyList<DetectionItem> Detections { get; private set; } = new List<DetectionItem>();

        public bool IsRestartRequired { get; private set; }

        public ICommand BackCommand => GetCommand(nameof(BackCommand), () => _scannerProxyViewModel.ShowScanResults(ScanSessionId));

        public override void OnShowView(object previousViewModel)
        {
            var result = ScanResults.Of(_scanQueue, ScanSessionId);
            Detections = result?.Detections?.ToList() ?? new List<DetectionItem>();
            IsRestartRequired = result?.IsRebootNeeded ?? false;
            RaiseAllPropertiesChanged();
            base.OnShowView(previousViewModel);
        }
    }
}
