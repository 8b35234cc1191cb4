/*
 * Adapts an endpoint-protection SDK's real-time protection configurator to the antivirus plugin
 * interface. Every call runs inside the SDK API's Invoke, InvokeAsTrusted or InvokeAsAdmin, so
 * outcomes come back as Result values carrying an EpSdkError. Reads and plain writes use one
 * shared configurator created at construction; if that creation fails, the class waits on the
 * SDK's Connected event and retries there. Elevated writes instead build a fresh configurator over
 * the message recorder the SDK passes in. Change events from the shared instance are re-raised as
 * this class's own events, and private mappers convert settings, access lists and exclusion items
 * between SDK types and Rtp interface types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.EndpointProtection;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Serilog;
using Rtp = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Rtp;

namespace Dalrotia.Spotlight.Service.Plugin.EndpointProtectionLegacy
{
    internal sealed class RealTimeProtectionConfiguratorApi : IRealTimeProtectionConfiguratorApi
    {
        private readonly IEpSdkApi _epSdkApi;
        private readonly IEpSdkClient _epSdkClient;
        private readonly ILogger _logger = LoggerFactory.GetLogger<RealTimeProtectionConfiguratorApi>(Component.Antivirus);

        /// <summary>
        /// Null until creation succeeds, either in the constructor or in a later OnConnected call;
        /// while OnConnected stays subscribed, each Connected event overwrites it, with null on
        /// failure.
        /// </summary>
        private IRealTimeProtectionConfigurator _realTimeProtectionConfigurator;
        /// <summary>
        /// Raised with the SDK configurator's original sender and args through forwarding handlers
        /// attached in CreateRealTimeProtectionConfiguratorInstance.
        /// </summary>
        public event EventHandler ConfigurationChanged;
        public event EventHandler BehaviorExclusionListChanged;

        public RealTimeProtectionConfiguratorApi(IEpSdkApi epSdkApi, IEpSdkClient epSdkClient)
        {
            _epSdkApi = epSdkApi;
            _epSdkClient = epSdkClient;
            // On failure the Connected handler is attached before logging so a later connection
            // can retry creation; the field is left null meanwhile, and shared-instance operations
            // fail until then.
            _realTimeProtectionConfigurator = CreateRealTimeProtectionConfiguratorInstance()
                .Match(instance => instance,
                    error =>
                    {
                        _epSdkApi.Connected += OnConnected;
                        error.Log(_logger, "Failed to create RealTimeProtectionConfigurator instance.");
                        return null;
                    });
        }

        public Result<bool, EpSdkError> GetRansomwareProtectionStatus()
        {
            // Goes through RealTimeProtectionConfiguratorInstance, which throws
            // NotConnectedException inside the Invoke delegate while no shared instance exists.
            return _epSdkApi.Invoke(() => RealTimeProtectionConfiguratorInstance.IsRansomwareProtectionEnabled);
        }

        public Result<bool, EpSdkError> SetRansomwareProtectionStatusElevated(bool enabled)
        {
            // Does not touch the shared instance: a throwaway configurator over the recorder
            // supplied by InvokeAsTrusted applies the flag in its object initializer, and true is
            // a fixed success value.
            return _epSdkApi.InvokeAsTrusted(messageRecorder =>
            {
                new RealTimeProtectionConfigurator((MessageRecorder)messageRecorder) { IsRansomwareProtectionEnabled = enabled };
                return true;
            });
        }

        public Result<bool, EpSdkError> StartRansomwareProtection()
        {
            // Enabling uses the shared instance under plain Invoke, whereas
            // StopRansomwareProtection disables through InvokeAsAdmin with its own configurator,
            // so the two directions take different privilege paths.
            return _epSdkApi.Invoke(() => { RealTimeProtectionConfiguratorInstance.IsRansomwareProtectionEnabled = true; return true;});
        }

        public Result<bool, EpSdkError> StopRansomwareProtection()
        {
            return _epSdkApi.InvokeAsAdmin(messageRecorder =>
            {
                new RealTimeProtectionConfigurator((MessageRecorder)messageRecorder) { IsRansomwareProtectionEnabled = false };
                return true; 
            });
        }

        /// <summary>
        /// Same pattern as the ransomware getter; its setter below writes through the shared
        /// instance rather than an elevated one.
        /// </summary>
        public Result<bool, EpSdkError> GetScanNetworkDrivesEnabled()
        {
            return _epSdkApi.Invoke(() => RealTimeProtectionConfiguratorInstance.IsScanNetworkDrivesEnabled);
        }

        public Result<bool, EpSdkError> SetScanNetworkDrivesEnabled(bool enabled)
        {
            return _epSdkApi.Invoke(() =>
            {
                RealTimeProtectionConfiguratorInstance.IsScanNetworkDrivesEnabled = enabled;
                return true;
            });
        }

        public Result<List<string>, EpSdkError> GetDefaultFilteredFileExtensions()
        {
            return _epSdkApi.Invoke(() => RealTimeProtectionConfiguratorInstance.GetDefaultFilteredFileExtensions());
        }

        public Result<List<string>, EpSdkError> GetFilteredFileExtensions()
        {
            return _epSdkApi.Invoke(() => RealTimeProtectionConfiguratorInstance.GetFilteredFileExtensions());
        }

        /// <summary>
        /// The list is handed to the SDK as given; no filtering, de-duplication or null check
        /// happens here.
        /// </summary>
        public Result<bool, EpSdkError> SetFilteredFileExtensions(List<string> extensions)
        {
            return _epSdkApi.Invoke(() =>
            {
                RealTimeProtectionConfiguratorInstance.SetFilteredFileExtensions(extensions);
                return true;
            });
        }

        public Result<List<Rtp.BehaviorExclusionItem>, EpSdkError> GetBehaviorExclusionList()
        {
            // ToList runs inside the delegate, so each SDK item is mapped to an Rtp item while
            // still within Invoke rather than lazily afterwards.
            return _epSdkApi.Invoke(() => RealTimeProtectionConfiguratorInstance.GetBehaviorExclusionList()
                .Select(x => ToAntivirusBehaviorExclusionItem(x)).ToList());
        }

        public Result<bool, EpSdkError> RemoveFromBehaviorExclusionList(string exclusionInfo)
        {
            return _epSdkApi.Invoke(() =>
            {
                RealTimeProtectionConfiguratorInstance.RemoveFromBehaviorExclusionList(exclusionInfo);
                return true;
            });
        }

        /// <summary>
        /// The SDK's settings object is copied into an Rtp object, so callers never hold the SDK
        /// type.
        /// </summary>
        public Result<Rtp.ArchivesSettings, EpSdkError> GetArchiveSettings()
        {
            return _epSdkApi.Invoke(() => ToAntivirusArchiveSettings(RealTimeProtectionConfiguratorInstance.ArchiveSettings));
        }

        public Result<bool, EpSdkError> SetArchiveSettings(Rtp.ArchivesSettings antivirusArchiveSettings)
        {
            return _epSdkApi.Invoke(() =>
            {
                RealTimeProtectionConfiguratorInstance.ArchiveSettings = ToArchivesSettings(antivirusArchiveSettings);
                return true;
            });
        }

        /// <summary>
        /// Reading uses the shared instance, while AddTrustedProcess below goes through
        /// InvokeAsTrusted with a fresh configurator.
        /// </summary>
        public Result<List<string>, EpSdkError> GetTrustedProcesses()
        {
            return _epSdkApi.Invoke(() => RealTimeProtectionConfiguratorInstance.GetTrustedProcesses());
        }

        public Result<bool, EpSdkError> AddTrustedProcess(string path)
        {
            return _epSdkApi.InvokeAsTrusted(messageRecorder =>
            {
                new RealTimeProtectionConfigurator((MessageRecorder)messageRecorder).AddTrustedProcess(path);
                return true;
            });
        }

        public Result<bool, EpSdkError> AddPathToProtectionList(string path, Rtp.AccessControlList antivirusAccessControlListRights)
        {
            return _epSdkApi.InvokeAsTrusted(messageRecorder =>
            {
                // The caller's Rtp access list is converted with ToAccessControlList before the
                // SDK receives it.
                new RealTimeProtectionConfigurator((MessageRecorder)messageRecorder).AddPathToProtectionList(path,
                    ToAccessControlList(
                        antivirusAccessControlListRights));
                return true;
            });
        }

        public Result<bool, EpSdkError> RemovePathFromProtectionList(string path)
        {
            return _epSdkApi.InvokeAsTrusted(messageRecorder =>
            {
                new RealTimeProtectionConfigurator((MessageRecorder)messageRecorder).RemovePathFromProtectionList(
                    path);
                return true;
            });
        }

        public Result<List<string>, EpSdkError> GetProtectedRegistryKeys()
        {
            // Only each entry's Item string is kept in the returned list; any other data on the
            // entries is dropped.
            return _epSdkApi.Invoke(() => RealTimeProtectionConfiguratorInstance.GetProtectedRegistryKeys()
                .Select(x => x.Item).ToList());
        }

        public Result<bool, EpSdkError> AddRegistryKeyToProtectionList(string fullKeyPath, Rtp.AccessControlList rights)
        {
            return _epSdkApi.InvokeAsTrusted(messageRecorder =>
            {
                // Rights are converted with the same numeric cast mapping used for path
                // protection.
                new RealTimeProtectionConfigurator((MessageRecorder)messageRecorder).AddRegistryKeyToProtectionList(fullKeyPath,
                    ToAccessControlList(rights));
                return true;
            });
        }

        /// <summary>
        /// Runs on each Connected event while subscribed. On success it detaches itself so later
        /// connections do not rebuild the instance; on failure it stays subscribed and resets the
        /// field to null, so the next connection retries.
        /// </summary>
        private void OnConnected(object sender, EventArgs e)
        {
            _realTimeProtectionConfigurator = CreateRealTimeProtectionConfiguratorInstance()
                .Match(instance =>
                {
                    _epSdkApi.Connected -= OnConnected;
                    return instance;
                }, error =>
                {
                    _logger.Error("Failed to create RealTimeProtectionConfigurator instance");
                    return null;
                });
        }

        /// <summary>
        /// The client is cast to EppClient, which throws InvalidCastException inside Invoke for any
        /// other IEpSdkClient implementation. Each successful call attaches new forwarding handlers
        /// to the instance it creates.
        /// </summary>
        private Result<IRealTimeProtectionConfigurator, EpSdkError> CreateRealTimeProtectionConfiguratorInstance()
        {
            return _epSdkApi.Invoke<IRealTimeProtectionConfigurator>(() =>
            {
                var rtpConfigurator = new RealTimeProtectionConfigurator((EppClient)_epSdkClient);
                rtpConfigurator.ConfigurationChanged += (sender, args) => ConfigurationChanged?.Invoke(sender, args);
                rtpConfigurator.BehaviorExclusionListChanged += (sender, args) => BehaviorExclusionListChanged?.Invoke(sender, args);
                
                return rtpConfigurator;
            });
        }

        /// <summary>
        /// Null-coalescing throw: every operation that uses the shared instance fails with
        /// NotConnectedException until creation has succeeded.
        /// </summary>
        private IRealTimeProtectionConfigurator RealTimeProtectionConfiguratorInstance =>
            _realTimeProtectionConfigurator ?? throw new NotConnectedException();
        
        /// <summary>
        /// Copies each limit field by field with no validation or clamping;
        /// ToAntivirusArchiveSettings performs the reverse mapping.
        /// </summary>
        private ArchivesSettings ToArchivesSettings(Rtp.ArchivesSettings antivirusArchivesSettings)
        {
            return new ArchivesSettings
            {
                IsArchiveScanEnabled = antivirusArchivesSettings.IsArchiveScanEnabled,
                ArchiveMaxSize = antivirusArchivesSettings.ArchiveMaxSize,
                ArchiveTotalMaxSize = antivirusArchivesSettings.ArchiveTotalMaxSize,
                ArchiveMaxRecursion = antivirusArchivesSettings.ArchiveMaxRecursion,
                ArchiveMaxRatio = antivirusArchivesSettings.ArchiveMaxRatio,
                ArchiveMaxCount = antivirusArchivesSettings.ArchiveMaxCount
            };
        }

        /// <summary>
        /// Each rights value is cast numerically, so its meaning carries over only if both enums
        /// share underlying values; an unmatched value passes through unchanged.
        /// </summary>
        private AccessControlList ToAccessControlList(Rtp.AccessControlList antivirusAccessControlList)
        {
            return new AccessControlList
            {
                AntiMalware = (EndpointProtection.AccessControlListRights)antivirusAccessControlList.AntiMalware,
                System = (EndpointProtection.AccessControlListRights)antivirusAccessControlList.System,
                User = (EndpointProtection.AccessControlListRights)antivirusAccessControlList.User
            };
        }

        /// <summary>
        /// Copies the five exclusion fields one to one so the plugin interface never exposes the
        /// SDK's item type.
        /// </summary>
        private Rtp.BehaviorExclusionItem ToAntivirusBehaviorExclusionItem(BehaviorExclusionItem behaviorExclusionItem)
        {
            return new Rtp.BehaviorExclusionItem
            {
                ExclusionInfo = behaviorExclusionItem.ExclusionInfo,
                ProcessPath = behaviorExclusionItem.ProcessPath,
                ParentProcessPath = behaviorExclusionItem.ParentProcessPath,
                MalwareName = behaviorExclusionItem.MalwareName,
                TimeStamp = behaviorExclusionItem.TimeStamp
            };
        }

        /// <summary>
        /// Mirror of ToArchivesSettings, used when reading settings from the SDK.
        /// </summary>
        private Rtp.ArchivesSettings ToAntivirusArchiveSettings(ArchivesSettings archivesSettings)
        {
            return new Rtp.ArchivesSettings
            {
                IsArchiveScanEnabled = archivesSettings.IsArchiveScanEnabled,
                ArchiveMaxSize = archivesSettings.ArchiveMaxSize,
                ArchiveTotalMaxSize = archivesSettings.ArchiveTotalMaxSize,
                ArchiveMaxRecursion = archivesSettings.ArchiveMaxRecursion,
                ArchiveMaxRatio = archivesSettings.ArchiveMaxRatio,
                ArchiveMaxCount = archivesSettings.ArchiveMaxCount
            };
        }
    }
}
