using Dalrotia.EndpointProtection;
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces;
using DryIocAttributes;
using MessageRpc.Net;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk
{
    /// <summary>
    /// Reads and changes real-time scanning settings. Plain setters use the shared client; calls
    /// needing elevated or trusted rights build a one-off configurator on the recorder passed by
    /// InvokeAsTrusted or InvokeAsAdmin.
    /// </summary>
    [ExportEx(typeof(IRealTimeProtectionConfiguratorApi))]
    internal sealed class RealTimeProtectionConfiguratorApi : IRealTimeProtectionConfiguratorApi
    {
        private readonly IEpSdkApi                         _epSdkApi;
        private readonly Lazy<IEpSdkClient>                _epSdkClient;
        private readonly ILogger                           _logger = LoggerFactory.GetLogger<RealTimeProtectionConfiguratorApi>(Component.ThreatProtection);
        private readonly IProductInformationApi _productInformationApi;
        private IRealTimeProtectionConfigurator?           _realTimeProtectionConfigurator;

        /// <summary>
        /// Initializes a new instance of the <see cref="RealTimeProtectionConfiguratorApi"/> class.
        /// </summary>
        /// <param name="epSdkApi">Instance of IEpSdkApi SDK.</param>
        /// <param name="epSdkClient">Instance of IEpSdkClient messenger wrapper.</param>
        public RealTimeProtectionConfiguratorApi(IEpSdkApi epSdkApi, IProductInformationApi productInformationApi, Lazy<IEpSdkClient> epSdkClient)
        {
            _epSdkApi     = epSdkApi;
            _productInformationApi = productInformationApi;
            _epSdkClient  = epSdkClient;

            // If the SDK is not reachable yet, subscribe to Connected and retry there; until then
            // reads report not connected.
            _realTimeProtectionConfigurator = CreateRealTimeProtectionConfiguratorInstance().Match(instance => instance, error =>
            {
                _epSdkApi.Connected += OnConnected;
                error.Log(_logger, "Failed to create RealTimeProtectionConfigurator instance.");
                return null;
            });
        }

        /// <summary>
        /// Gets ransomware protection status.
        /// </summary>
        /// <returns>True for running ransomware protection, otherwise - false.</returns>
        public Result<bool, EpSdkError> GetRansomwareProtectionStatus() =>
            _epSdkApi.Invoke(() => RealTimeProtectionConfiguratorInstance.IsRansomwareProtectionEnabled);

        /// <summary>
        /// Sets ransomware protection status.
        /// </summary>
        /// <param name="enabled">Set it to True, to enable ransomware protection, otherwise - false.</param>
        /// <returns>Return a Result of type boolean where true will let you know that the operation was successful.</returns>
        public Result<bool, EpSdkError> SetRansomwareProtectionStatusElevated(bool enabled) => _epSdkApi.InvokeAsTrusted(messageRecorder =>
                                                                                              {
                                                                                                  // A separate configurator over the trusted recorder
                                                                                                  // is used, not the shared instance, so the change
                                                                                                  // runs with trusted rights.
                                                                                                  new RealTimeProtectionConfigurator(messageRecorder).IsRansomwareProtectionEnabled = enabled;
                                                                                                  return true;
                                                                                              });

        /// <summary>
        /// Enables ransomware protection.
        /// </summary>
        public Result<bool, EpSdkError> StartRansomwareProtection() =>
            _epSdkApi.Invoke(() =>
            {
                // Enabling goes through the shared connection, while disabling below requires
                // admin invocation.
                RealTimeProtectionConfiguratorInstance.IsRansomwareProtectionEnabled = true;
                return true;
            });

        /// <summary>
        /// Disables ransomware protection.
        /// </summary>
        public Result<bool, EpSdkError> StopRansomwareProtection() => _epSdkApi.InvokeAsAdmin(messageRecorder =>
                                                                      {
                                                                          // Disabling protection is done with admin rights on
                                                                          // a short-lived configurator.
                                                                          new RealTimeProtectionConfigurator(messageRecorder).IsRansomwareProtectionEnabled = false;
                                                                          return true;
                                                                      });

        /// <summary>
        /// Returns whether network drives should be protected.
        /// </summary>
        /// <returns>True if network drives should be scanned by RTP, otherwise - false.</returns>
        public Result<bool, EpSdkError> GetScanNetworkDrivesEnabled() =>
            _epSdkApi.Invoke(() => RealTimeProtectionConfiguratorInstance.IsScanNetworkDrivesEnabled);

        /// <summary>
        /// Sets whether network drives should be protected.
        /// </summary>
        /// <param name="enabled">Set it to True, to enable scanning of network drives, otherwise - false.</param>
        /// <returns>Return a Result of type boolean where true will let you know that the operation was successful.</returns>
        public Result<bool, EpSdkError> SetScanNetworkDrivesEnabled(bool enabled) =>
            _epSdkApi.Invoke(() =>
            {
                RealTimeProtectionConfiguratorInstance.IsScanNetworkDrivesEnabled = enabled;
                return true;
            });

        /// <summary>
        /// Gets the default filtered/ignored file extensions of the RTP scanner.
        /// </summary>
        /// <returns>List of the extensions that are filtered by default by RTP scanner.</returns>
        public Result<List<string>, EpSdkError> GetDefaultFilteredFileExtensions() => _epSdkApi.Invoke(() => RealTimeProtectionConfiguratorInstance.GetDefaultFilteredFileExtensions());

        /// <summary>
        /// Gets all filtered/ignored file extensions by RTP scanner.
        /// </summary>
        /// <returns>List of all extensions that are filtered by RTP scanner.</returns>
        public Result<List<string>, EpSdkError> GetFilteredFileExtensions() => _epSdkApi.Invoke(() => RealTimeProtectionConfiguratorInstance.GetFilteredFileExtensions());

        /// <summary>
        /// Sets file extensions that should be filtered/ignored by RTP scanner.
        /// </summary>
        /// <param name="extensions">List of file extensions that should be filtered by RTP scanner.</param>
        /// <returns>Return a Result of type boolean where true will let you know that the operation was successful.</returns>
        public Result<bool, EpSdkError> SetFilteredFileExtensions(List<string> extensions) => _epSdkApi.Invoke(() =>
        {
            RealTimeProtectionConfiguratorInstance.SetFilteredFileExtensions(extensions);
            return true;
        });

        /// <summary>
        /// Returns a list of behavior exclusion items.
        /// </summary>
        /// <returns>List of behavior exclusion items.</returns>
        public Result<List<BehaviorExclusionItem>, EpSdkError> GetBehaviorExclusionList() => _epSdkApi.Invoke(() => RealTimeProtectionConfiguratorInstance.GetBehaviorExclusionList());

        /// <summary>
        /// Removes a specific exclusion item from behavior exclusion list.
        /// </summary>
        /// <param name="exclusionInfo">Behavior exclusionInfo detection to be removed from behavior exclusion items list.</param>
        /// <returns>Return a Result of type boolean where true will let you know that the operation was successful.</returns>
        public Result<bool, EpSdkError> RemoveFromBehaviorExclusionList(string exclusionInfo) => _epSdkApi.Invoke(() =>
        {
            RealTimeProtectionConfiguratorInstance.RemoveFromBehaviorExclusionList(exclusionInfo);
            return true;
        });

        /// <summary>
        /// Returns the lists of extensions that are recognized as archives or are multi-part archives.
        /// </summary>
        /// <returns>The archive settings object saved in scanner configuration.</returns>
        public Result<ArchivesSettings, EpSdkError> GetArchiveSettings() => _epSdkApi.Invoke(() => RealTimeProtectionConfiguratorInstance.ArchiveSettings);

        /// <summary>
        /// Sets specific extensions to be recognized as archives or multi-part archives.
        /// </summary>
        /// <param name="archiveSettings">The new settings.</param>
        /// <returns>Return a Result of type boolean where true will let you know that the operation was successful.</returns>
        public Result<bool, EpSdkError> SetArchiveSettings(ArchivesSettings archiveSettings) => _epSdkApi.Invoke(() =>
        {
            RealTimeProtectionConfiguratorInstance.ArchiveSettings = archiveSettings;
            return true;
        });

        /// <summary>
        /// Returns the exclusion list for the RTP scanner.
        /// </summary>
        /// <returns>The list of excluded processes.</returns>
        public Result<List<string>, EpSdkError> GetTrustedProcesses() => _epSdkApi.Invoke(() => RealTimeProtectionConfiguratorInstance.GetTrustedProcesses());

        /// <summary>
        /// Adds a process path in exclusion list for RTP scanner. The process and all related files will not be
        /// monitored.
        /// </summary>
        /// <param name="path">
        /// The full path in file or registry system for the excluded process.
        /// If there are environment variables used in path, for example %SystemRoot% or %ProgramFiles%, they
        /// will be resolved on the fly and will be taken into account.
        /// </param>
        /// <returns>Return a Result of type boolean where true will let you know that the operation was successful.</returns>
        public Result<bool, EpSdkError> AddTrustedProcess(string path) => _epSdkApi.InvokeAsTrusted(messageRecorder =>
                                                                         {
                                                                             // Runs with trusted rights on a new configurator
                                                                             // each call; no instance state is kept between
                                                                             // calls.
                                                                             new RealTimeProtectionConfigurator(messageRecorder).AddTrustedProcess(path);
                                                                             return true;
                                                                         });

        /// <summary>
        /// Adds a file/folder path in protection list for the RTP scanner with access rights.
        /// The scanner will protect also specified folder and related sub folders.
        /// Use wild card (*) characters to define dynamic path as, *\RandomFolder\* - it will resolve to all file
        /// paths which have RandomFolder suffix.
        /// Do not use wild characters in the files (*.* will cause exception).
        /// If an item already exists in the list, call will be ignored.
        /// Warning message will be logged, and no exception will be rise.
        /// Please note that access rights are controlled on the process level.
        /// </summary>
        /// <param name="path">The path for the protected file or directory.</param>
        /// <param name="rights">A list of rules for allowing or denying different types of access.</param>
        /// <returns>Return a Result of type boolean where true will let you know that the operation was successful.</returns>
        public Result<bool, EpSdkError> AddPathToProtectionList(string path, AccessControlList rights) => _epSdkApi.InvokeAsTrusted(messageRecorder =>
                                                                                                         {
                                                                                                             new RealTimeProtectionConfigurator(messageRecorder).AddPathToProtectionList(path, rights);
                                                                                                             return true;
                                                                                                         });

        /// <summary>
        /// Removes a file/folder path from protection list.
        /// Also will remove the associated access control, which was used to allow/deny specific operations over
        /// the path. The method throws an exception of the path is not part of the list.
        /// </summary>
        /// <param name="path">The path for the protected file or directory.</param>
        /// <returns>Return a Result of type boolean where true will let you know that the operation was successful.</returns>
        public Result<bool, EpSdkError> RemovePathFromProtectionList(string path) => _epSdkApi.InvokeAsTrusted(messageRecorder =>
                                                                                     {
                                                                                         new RealTimeProtectionConfigurator(messageRecorder).RemovePathFromProtectionList(path);
                                                                                         return true;
                                                                                     });

        /// <summary>
        /// Returns the protected registry keys that will result in a minimal risk of breaking the product.
        /// </summary>
        /// <returns>The protected registry keys if the call was successful, an empty collection in case of error.</returns>
        public Result<List<string>, EpSdkError> GetProtectedRegistryKeys()
        {
            // SDK versions at or above the threshold use the modification-protection API, which
            // already returns strings; older versions return items that are mapped to their Item
            // values.
            return _productInformationApi.SdkVersion
                                         .Match(
                                              version => _epSdkApi.Invoke(() => version >= _productInformationApi.EppEOL2024Version
                                                             ? RealTimeProtectionConfiguratorInstance.GetRegistryKeysProtectedFromModification()
                                                             : RealTimeProtectionConfiguratorInstance.GetProtectedRegistryKeys().Select(x => x.Item).ToList()),
                                              error =>
                                              {
                                                  // On a version lookup failure this returns a
                                                  // successful empty list, not an error, so callers
                                                  // cannot tell failure from no keys. Exceptions from
                                                  // the configurator calls here are wrapped by
                                                  // Invoke.
                                                  _logger.Information("Failed to obtain EndpointProtectionSDK version.");
                                                  return new List<string>();
                                              });
        }

        /// <summary>
        /// Adds a registry key path to protected list with access rights.
        /// The scanner will protect the path from any modification / modifications.
        /// </summary>
        /// <param name="fullKeyPath">Full registry key path.</param>
        /// <param name="rights">A list of rules for allowing or denying different types of access.</param>
        /// <returns>Return a Result of type boolean where true will let you know that the operation was successful.</returns>
        public Result<bool, EpSdkError> AddRegistryKeyToProtectionList(
            string          fullKeyPath,
            AccessControlList rights) => _epSdkApi.InvokeAsTrusted(messageRecorder =>
                                         {
                                             new RealTimeProtectionConfigurator(messageRecorder)
                                                .AddRegistryKeyToProtectionList(fullKeyPath, rights);
                                             return true;
                                         });

        /// <summary>
        /// Retries creation on each connect and unsubscribes only after a success.
        /// </summary>
        private void OnConnected(object? sender, EventArgs e)
        {
            _realTimeProtectionConfigurator = CreateRealTimeProtectionConfiguratorInstance().Match(instance =>
            {
                _epSdkApi.Connected -= OnConnected;
                return instance;
            }, error =>
            {
                _logger.Error($"Failed to create RealTimeProtectionConfigurator instance");
                return null;
            });
        }

        private Result<IRealTimeProtectionConfigurator, EpSdkError> CreateRealTimeProtectionConfiguratorInstance() =>
            _epSdkApi.Invoke<IRealTimeProtectionConfigurator>(() =>
            {
                // Relaying the SDK events through this class keeps external subscriptions valid
                // across reconnects.
                var instance = new RealTimeProtectionConfigurator((EppClient)_epSdkClient.Value);

                instance.ConfigurationChanged += (sender, args) => ConfigurationChanged?.Invoke(sender, args);
                instance.BehaviorExclusionListChanged += (sender, args) => BehaviorExclusionListChanged?.Invoke(sender, args);
                return instance;
            });

        /// <summary>
        /// Thrown inside Invoke, so callers receive it as an error result.
        /// </summary>
        private IRealTimeProtectionConfigurator RealTimeProtectionConfiguratorInstance =>
            _realTimeProtectionConfigurator ?? throw new NotConnectedException();

        public event EventHandler? ConfigurationChanged;
        public event EventHandler? BehaviorExclusionListChanged;
    }
}
