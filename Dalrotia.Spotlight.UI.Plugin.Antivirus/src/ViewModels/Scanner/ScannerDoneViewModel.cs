using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scanner
{
    /// <summary>
    /// Result page of one scan session, chosen by ScanSessionId: what was scanned and found, a
    /// restart when the scan needs one, and the way to the list of findings.
    /// </summary>
    [ExportEx]
    public class ScannerDoneViewModel : SecurityViewModelBase, IRestartAware
    {
        private readonly IScannerProxyViewModel _scannerProxyViewModel;
        private readonly IScanQueue _scanQueue;
        private readonly ISystemRestartService _systemRestartService;

        public ScannerDoneViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslator translator,
            IProduct product,
            IScannerProxyViewModel scannerProxyViewModel,
            IScanQueue scanQueue,
            ISystemRestartService systemRestartService)
            : base(telemetryService, translator, product)
        {
            _scannerProxyViewModel = scannerProxyViewModel;
            _scanQueue = scanQueue;
            _systemRestartService = systemRestartService;
        }

        public string ScanSessionId { get; set; }

        /// <summary>
        /// Result of the finished or cancelled session as read when the page was shown; null while
        /// the session is not known or has no result.
        /// </summary>
        public ScanFinishedDto? Result { get; private set; }

        public ulong ItemsScanned => Result?.Scanned ?? 0;

        public ulong ThreatsDetected => Result?.Infected ?? 0;

        public int ThreatsQuarantined => Result?.Quarantined ?? 0;

        public bool HasDetections => Result?.Detections?.Count > 0;

        public bool IsRestartRequired => Result?.IsRebootNeeded ?? false;

        public ICommand OkCommand => GetCommand(nameof(OkCommand), () => _scannerProxyViewModel.ShowIntro());

        public ICommand RestartCommand => GetCommand(nameof(RestartCommand), () => _systemRestartService.Restart());

        public ICommand DetailsCommand => GetCommand(nameof(DetailsCommand), () => _scannerProxyViewModel.ShowScanDetails(ScanSessionId));

        /// <summary>
        /// The instance is reused for every session, so the result is read again when shown.
        /// </summary>
        public override void OnShowView(object previousViewModel)
        {
            Result = ScanResults.Of(_scanQueue, ScanSessionId);
            RaiseAllPropertiesChanged();
            base.OnShowView(previousViewModel);
        }
    }

    /// <summary>
    /// The result a session carries once it has ended: finished and cancelled sessions have one.
    /// </summary>
    internal static class ScanResults
    {
        public static ScanFinishedDto? Of(IScanQueue scanQueue, string scanSessionId)
        {
            switch (scanSessionId == null ? null : scanQueue.GetScanSessionById(scanSessionId))
            {
                case IFinishedScan finishedScan:
                    return finishedScan.Result;
                case ICanceledScan canceledScan:
                    return canceledScan.Result;
                default:
                    return null;
            }
        }
    }
}
