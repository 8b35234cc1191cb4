/*
 * Manages the scanner's excluded paths and processes through the SDK, with each call wrapped in
 * _epSdkApi.Invoke and returned as a Result. Single-item calls share one configurator built lazily
 * from the shared client. The bulk Add methods instead build a fresh configurator on the message
 * recorder that InvokeAsTrusted supplies. When lazy creation fails, the class listens for the
 * API's Connected event and swaps in a new Lazy, so a later call tries again.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.EndpointProtection;
using Dalrotia.Functional;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.EndpointProtectionLegacy
{
    internal class ScannerConfiguratorApi : IScannerConfiguratorApi
    {
        readonly ILogger _logger = LoggerFactory.GetLogger<ScannerConfiguratorApi>();

        private readonly IEpSdkApi _epSdkApi;
        private readonly IEpSdkClient _epSdkClient;
        /// <summary>
        /// Not readonly because OnConnected replaces it; a replacement Lazy builds nothing until
        /// ScannerConfiguratorInstance is next read.
        /// </summary>
        private Lazy<IScannerConfigurator> _scannerConfigurator;

        public ScannerConfiguratorApi(IEpSdkApi epSdkApi, IEpSdkClient epSdkClient)
        {
            _epSdkApi = epSdkApi;
            _epSdkClient = epSdkClient;
            _scannerConfigurator = new Lazy<IScannerConfigurator>(() => CreateScannerConfiguratorInstance()
                .Match(
                    instance => instance,
                    error =>
                    {
                        // Only this first factory subscribes, and the handler stays attached until
                        // a later creation succeeds.
                        _epSdkApi.Connected += OnConnected;
                        error.Log(_logger, "Failed to create ScannerConfigurator instance.");
                        return null;
                    })
                );
        }

        public Result<List<string>, EpSdkError> GetExcludedPaths()
        {
            return _epSdkApi.Invoke(() => ScannerConfiguratorInstance.GetExcludedPaths());
        }

        public Result<bool, EpSdkError> AddExcludedPath(string path)
        {
            return _epSdkApi.Invoke(() =>
            {
                ScannerConfiguratorInstance.AddExcludedPath(path);
                return true;
            });
        }

        public Result<bool, EpSdkError> RemoveExcludedPath(string path)
        {
            return _epSdkApi.Invoke(() =>
            {
                ScannerConfiguratorInstance.RemoveExcludedPath(path);
                return true;
            });
        }

        public Result<bool, EpSdkError> AddExcludedPaths(List<string> paths)
        {
            // Does not use the cached configurator, so it works even after lazy creation failed.
            // Paths go to the SDK in list order; if one throws, the earlier ones have already been
            // passed on and the later ones are not attempted.
            return _epSdkApi.InvokeAsTrusted(messageRecorder =>
            {
                var configurator = new ScannerConfigurator((MessageRecorder) messageRecorder);
                paths.ForEach(path => configurator.AddExcludedPath(path));
                return true;
            });
        }

        public Result<List<string>, EpSdkError> GetExcludedProcesses()
        {
            return _epSdkApi.Invoke(() => ScannerConfiguratorInstance.GetExcludedProcesses());
        }

        public Result<bool, EpSdkError> AddExcludedProcess(string process)
        {
            return _epSdkApi.Invoke(() =>
            {
                ScannerConfiguratorInstance.AddExcludedProcess(process);
                return true;
            });
        }

        public Result<bool, EpSdkError> RemoveExcludedProcess(string process)
        {
            return _epSdkApi.Invoke(() =>
            {
                ScannerConfiguratorInstance.RemoveExcludedProcess(process);
                return true;
            });
        }

        public Result<bool, EpSdkError> AddExcludedProcesses(List<string> processes)
        {
            return _epSdkApi.InvokeAsTrusted(messageRecorder =>
            {
                // Same pattern as AddExcludedPaths; the recorder is cast to MessageRecorder, so
                // any other type throws InvalidCastException.
                var configurator = new ScannerConfigurator((MessageRecorder) messageRecorder);
                processes.ForEach(process => configurator.AddExcludedProcess(process));
                return true;
            });
        }

        private void OnConnected(object sender, EventArgs e)
        {
            // Each Connected event installs a new Lazy; while creation keeps failing the handler
            // stays subscribed, so the next Connected event replaces it again.
            _scannerConfigurator = new Lazy<IScannerConfigurator>(() => CreateScannerConfiguratorInstance()
                .Match(
                    instance =>
                    {
                        // Unsubscribing only on success ends the retries once a configurator
                        // exists.
                        _epSdkApi.Connected -= OnConnected;
                        return instance;
                    },
                    error =>
                    {
                        _logger.Error("Failed to create ScannerConfigurator instance");
                        return null;
                    })
            );
        }

        private Result<IScannerConfigurator, EpSdkError> CreateScannerConfiguratorInstance()
        {
            return _epSdkApi.Invoke<IScannerConfigurator>(() => new ScannerConfigurator((EppClient) _epSdkClient));
        }

        /// <summary>
        /// A null from either factory surfaces as NotConnectedException inside the caller's Invoke
        /// lambda.
        /// </summary>
        private IScannerConfigurator ScannerConfiguratorInstance =>
            _scannerConfigurator.Value ?? throw new NotConnectedException();
    }
}
