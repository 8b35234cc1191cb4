/*
 * Wraps the SDK scanner configurator to read and change the paths and processes excluded from
 * scanning. Single-item calls run through IEpSdkApi.Invoke on a cached configurator, built lazily
 * over the client cast to EppClient. The batch calls instead build a fresh ScannerConfigurator
 * over the IMessenger handed in by InvokeAsTrusted, then add every item on it.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Dalrotia.EndpointProtection;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces;
using Dalrotia.Spotlight.Common.Utils.Logging;

using DryIocAttributes;

using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk
{
    [ExportEx(typeof(IScannerConfiguratorApi))]
    class ScannerConfiguratorApi : IScannerConfiguratorApi
    {
        private readonly IEpSdkApi _epSdkApi;
        private readonly Lazy<IScannerConfigurator> _scannerConfigurator;
        private readonly Lazy<IEpSdkClient> _epSdkClient;
        private readonly ILogger _logger = LoggerFactory.GetLogger<ScannerConfiguratorApi>(Component.PluginAntivirusService);
        public ScannerConfiguratorApi(IEpSdkApi epSdkApi, Lazy<IEpSdkClient> epSdkClient)
        {
            _epSdkApi = epSdkApi;
            _epSdkClient = epSdkClient;
            // The configurator is created lazily. A failed creation throws NotConnectedException,
            // and the next instance-based call tries to create it again.
            _scannerConfigurator = new Lazy<IScannerConfigurator>(() => (CreateScannerConfiguratorInstance().Match(
                instance => instance,
                error =>
                {
                    error.Log(_logger, "Failed to create ScannerConfigurator instance.");
                    return null;
                })) ?? throw new NotConnectedException(), LazyThreadSafetyMode.PublicationOnly);
        }

        public Result<List<string>, EpSdkError> GetExcludedPaths()
        {
            // Reads go through the cached instance, so the first such call can trigger
            // configurator creation.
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
            // Adds the paths one by one in list order. An empty list makes no SDK call and still
            // yields true. If one add throws, the paths before it stay added and the rest are
            // skipped.
            return _epSdkApi.InvokeAsTrusted(messageRecorder =>
            {
                var configurator = new ScannerConfigurator(messageRecorder);
                paths.ForEach(path =>
                {
                    configurator.AddExcludedPath(path);
                });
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
            // Mirrors AddExcludedPaths for process names: a fresh configurator over the trusted
            // messenger, items added in order, and true once every add returns.
            return _epSdkApi.InvokeAsTrusted(messageRecorder =>
            {
                var configurator = new ScannerConfigurator(messageRecorder);
                processes.ForEach(process =>
                {
                    configurator.AddExcludedProcess(process);
                });
                return true;
            });
        }

        private Result<IScannerConfigurator, EpSdkError> CreateScannerConfiguratorInstance()
        {
            return _epSdkApi.Invoke<IScannerConfigurator>(() => new ScannerConfigurator((EppClient)_epSdkClient.Value));
        }
        /// <summary>
        /// Value already throws when creation fails, so this property returns the cached
        /// configurator once one exists.
        /// </summary>
        private IScannerConfigurator ScannerConfiguratorInstance => _scannerConfigurator.Value ?? throw new NotConnectedException();
    }
}
