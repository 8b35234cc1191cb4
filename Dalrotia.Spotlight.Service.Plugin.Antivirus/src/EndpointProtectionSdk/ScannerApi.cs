/*
 * Wraps the SDK scanner behind IScannerApi and runs each call through IEpSdkApi.Invoke, so every
 * outcome comes back as a Result. The scanner is built on first use through a Lazy: the client is
 * cast to EppClient, a scanner is created over it, and this class's six events are attached to it.
 * If creation fails, the error is logged and the Lazy keeps null. From then on ScannerInstance
 * throws NotConnectedException for the rest of this object's life.
 */
using System;
using System.Collections.Generic;

using Dalrotia.EndpointProtection;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces;
using Dalrotia.Spotlight.Common.Utils.Logging;

using DryIocAttributes;

using Serilog;

using FileItem = Dalrotia.EndpointProtection.FileItem;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk
{
    [ExportEx(typeof(IScannerApi))]
    [TransientReuse]
    sealed class ScannerApi : IScannerApi
    {
        private readonly IEpSdkApi _epSdkApi;
        private readonly Lazy<IScanner> _scanner;
        private readonly Lazy<IEpSdkClient> _epSdkClient;
        private readonly ILogger _logger = LoggerFactory.GetLogger<ScannerApi>(Component.PluginAntivirusService);

        public ScannerApi(IEpSdkApi epSdkApi, Lazy<IEpSdkClient> epSdkClient)
        {
            _epSdkApi = epSdkApi;
            _epSdkClient = epSdkClient;
            _scanner = new Lazy<IScanner>(() => (CreateScannerInstance().Match(
                instance => instance,
                error =>
                {
                    error.Log(_logger, "Failed to create Scanner instance.");
                    return null;
                })));
        }

        public event EventHandler<ScanStatus> StatusChanged;

        public event EventHandler<ulong> TotalAmountOfFilesToBeScannedCalculated;

        public event EventHandler<string> CurrentScannedFileChanged;

        public event EventHandler<FileItem> FileScanFinished;

        public event EventHandler<RemediationItem> RemediationFinished;

        public event EventHandler<ScanStatistic> ScanSessionFinished;

        public Result<ScanConfiguration, EpSdkError> GetDefaultConfiguration()
        {
            // The first call to any public method triggers the lazy scanner creation inside this
            // Invoke.
            return _epSdkApi.Invoke(() => ScannerInstance.DefaultConfiguration);
        }

        public Result<bool, EpSdkError> StartCustomized(List<PredefinedScans> predefinedScans, List<string> paths, ScanConfiguration scanConfiguration)
        {
            return _epSdkApi.Invoke(() =>
            {
                ScannerInstance.StartCustomized(predefinedScans, paths, scanConfiguration);
                return true;
            });
        }

        public Result<bool, EpSdkError> Stop()
        {
            return _epSdkApi.Invoke(() =>
            {
                ScannerInstance.Stop();
                return true;
            });
        }

        /// <summary>
        /// Forces scanner creation if it has not happened yet; a missing scanner makes the delegate
        /// throw, and the returned Result is discarded.
        /// </summary>
        public void Dispose()
        {
            _epSdkApi.Invoke(() =>
            {
                (ScannerInstance as IDisposable)?.Dispose();
                return true;
            });
        }
        
        private Result<IScanner, EpSdkError> CreateScannerInstance()
        {
            return _epSdkApi.Invoke<IScanner>(() =>
            {
                var scanner = new Scanner((EppClient)_epSdkClient.Value);
                // Attaches the handlers subscribed to this class's event at the moment the scanner
                // is built. Delegates are immutable, so handlers added to this class afterwards
                // are not passed on; the same holds for the five lines below.
                scanner.StatusChanged += StatusChanged;
                scanner.TotalAmountOfFilesToBeScannedCalculated += TotalAmountOfFilesToBeScannedCalculated;
                scanner.CurrentScannedFileChanged += CurrentScannedFileChanged;
                scanner.FileScanFinished += FileScanFinished;
                scanner.RemediationFinished += RemediationFinished;
                scanner.ScanSessionFinished += ScanSessionFinished;
                return scanner;
            });
        }

        private IScanner ScannerInstance => _scanner.Value ?? throw new NotConnectedException();
    }
}
